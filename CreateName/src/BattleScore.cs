using UnityEngine;



public class BattleScore : MonoBehaviour
{
    /// <summary>
    /// Static, so both scores are shared by all instances and outlive scene loads.
    /// </summary>
    public static float battleScore;

    public static float localScore = 0;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
