/*
 * Component whose Start and Update are both empty, adding no behaviour.
 */
using UnityEngine;

public class BattleAnswerColor : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
