/*
 * Serializable inspector data: NextButton holds the SelectButton reached in each of four
 * directions, and NotDirection holds one boolean per direction, all false by default.
 */
using UnityEngine; 

[System.Serializable]
public class NextButton{  
    public SelectButton upButton; 
    public SelectButton downButton; 
    public SelectButton leftButton; 
    public SelectButton rightButton; 
}

[System.Serializable]
public class NotDirection
{
    public bool UP = false;
    public bool Down = false;
    public bool Left = false;
    public bool Right = false;
}
