/*
 * Moves keyboard or gamepad focus among NGUI buttons and scrolls a linked slider so the focused
 * item stays in view. Every enabled instance joins a static list. Get searches that list for the
 * nearest button in a direction when no explicit neighbour is set in nextbutton. Only the instance
 * with isSelect reads input. Moving calls IsShow, which clears isSelect here and hands off to the
 * target's Select. The target takes over only after stopTime, which keeps one held key from
 * skipping several items. The slider position (notMove) is passed from button to button, and the
 * selected button eases the slider toward it in Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectButton : MonoBehaviour {
 public enum Movement{
		Horizontal,
		Vertical
	}
    /// <summary>
    /// Vertical lists scroll on up/down and move within a row on left/right; Horizontal swaps the
    /// two.
    /// </summary>
    public Movement moveement = Movement.Vertical;
    /// <summary>
    /// counting one line of item numbers
    /// 数1行的项数
    /// </summary>
    public float verticalNum = 1; 
    /// <summary>
    /// counting one column item numbers
    /// 列数计数1项
    /// </summary>
    public float horizontalNum = 1;
    public NotDirection notDirection;
    public NextButton nextbutton;
    public float stopTime = 0.2f;

    /// <summary>
    /// The number of items that fit in the scroll view, computed in OnEnable. When the list has no
    /// more items than this, no scrolling happens.
    /// </summary>
    public int isMoveNumber = 0;

    public  SelectButton selectTab;
    public bool isNGUI = true;
    public GameObject selectBG;
    public bool isHaveSlider;
    public bool isBgSelect;
	/// <summary>
	/// Any code that moves focus only selects a target whose flag is true, so clearing it makes a
	/// button unreachable.
	/// </summary>
	public bool isCannotButton  = true;//只是拿来记住
    public bool IsSameFather;
    public bool isGrid;
    public bool isSelect;
    public bool isAgainDiatance = false;
    /// <summary>
    /// Every enabled SelectButton in any scene is listed here, and Get searches only this list.
    /// </summary>
    private static  List<SelectButton> selectButton = new List<SelectButton> ();
    private int IndexNumber {
        get {
            // The child count is cached on first read. Zero doubles as "not yet read", so a parent
            // with no children is counted again on each access.
            if (indexNumber ==0) {
                indexNumber = transform.parent.childCount;
            }
            return indexNumber;
        }
        set {
            indexNumber = value;
        }
    }
    public float moveDistance;
    private float MoveDistance {
        get {
            // The slider step per item is 1 / ((children − 1) / items per line). For example, 11
            // children with verticalNum 1 gives 1 / 10 = 0.1 per move. A nonzero value set in the
            // inspector is used as is.
            if (moveDistance ==0) {
                int number = IndexNumber;
                 number--;
                if(moveement == Movement.Vertical){
                    moveDistance = 1 /(number / verticalNum);
                }else{
                    moveDistance = 1 / (number / horizontalNum);
                }
            }
            return moveDistance;
        }
    }

    /// <summary>
    /// Slider on the object (with ScrollView the object),
    /// </summary>
    public UISlider slider;
    public UISlider Slider {
        get {
            if (slider == null) {
                if (isGrid) {
                    // Grid items sit one level deeper, so the slider is found one parent further
                    // up.
                    slider = transform.parent.parent.parent.Find("Slider").GetComponent<UISlider>();
                }else {
                    slider = transform.parent.parent.Find("Slider").GetComponent<UISlider>();

                }
                if (slider == null) {
                    Debug.LogError("没有找到滚动条");
                    return null;
                }
            }
            return slider;
        }
        set {
            slider = value;
        }
    }

    private GameObject SelectBG {
        get {
            if (selectBG == null) {
                selectBG = transform.Find("SelectBG").gameObject;
            }
            return selectBG;
        }
        set {
            selectBG = value;
        }
    } 

    /// <summary>
    ///	when changing the state of results in parent object, the event calls when activated
    ///	如果改变状态结果在父对象中，当激活触发该事件
    /// </summary>
    void OnEnable() {
        if (isHaveSlider) {
            Vector2 view;
            if (isGrid) {
                view = transform.parent.parent.GetComponent<UIPanel>().GetViewSize();
            }else {
                view = transform.parent.GetComponent<UIPanel>().GetViewSize();
            }
            if (moveement == Movement.Vertical) {
                // For example, a 400-unit-high view with 100-unit items gives 4 visible items.
                isMoveNumber = (int)(view.y / GetComponent<UISprite>().localSize.y);
            } else {
                isMoveNumber = (int)(view.x / GetComponent<UISprite>().localSize.x);
            }
        }
        // Registering here makes this button a target for Get, and OnDisable removes it.
        selectButton.Add(this );
        if (isSelect) {
            if (isHaveSlider) {
                UIScrollView scrollView =null;
                if (isGrid) {
                    scrollView = transform.parent.parent.GetComponent<UIScrollView>();
                }else {
                    scrollView = transform.parent.GetComponent<UIScrollView>();

                }
                if (scrollView == null) {
                    Debug.LogError("Scroll View 没有找到");
                    return;
                }

                if (moveement == Movement.Vertical) {
                    scrollView.movement = UIScrollView.Movement.Vertical;
                } else {
                    scrollView.movement = UIScrollView.Movement.Horizontal;
                }
            }
            if (isBgSelect) {
                SelectBG.SetActive(true);
            }
            if (isNGUI) {
                // Starting selected puts NGUI into controller mode and gives this button focus
                // right away.
                UICamera.currentScheme = UICamera.ControlScheme.Controller;
                UICamera.selectedObject = gameObject;
            }
        }
    }
    /// <summary>
    ///	Calls this function when you disable your results in the parent object change state.
    /// 如果把自己的行为结果在父对象中改变状态时调用该函数，
    /// </summary>
    void OnDisable() {
        selectButton.Remove(this);
    }
    bool ismove = false;

    void Update() {
        if (isSelect) {
            KeyDown();
        }
        if (ismove && isHaveSlider) {
            // If every item fits in the view, the slider is not moved.
            if (IndexNumber <= isMoveNumber) {
                return;
            }
            // The slider closes a share of the remaining gap each frame (8 × deltaTime), then
            // snaps to the target once within 0.000005 and stops.
            Slider.value =  Mathf.Lerp(Slider.value, notMove , 8* Time.deltaTime);
            if (Mathf.Abs(notMove - Slider.value) < 0.000005f) {
                Slider.value = notMove;
                ismove = false;
            }
        }
    }
    private float vertical;
    private float horizontalAxis;
    void KeyDown() {
        horizontalAxis = Input.GetAxis("Horizontal");
        vertical = Input.GetAxis("Vertical");
        // Only one direction is handled per frame, in the order left, right, up, down, Tab. Axis
        // values within ±0.2 are ignored as dead zone.
        if (Input.GetKeyDown(KeyCode.LeftArrow) || horizontalAxis <-0.2f) {
            LeftOnClick();
        } else if (Input.GetKeyDown(KeyCode.RightArrow) || horizontalAxis > 0.2f) {
            RightOnClick();
        } else if (Input.GetKeyDown(KeyCode.UpArrow) || vertical >0.2f) {
            UpOnClick();
        } else if (Input.GetKeyDown(KeyCode.DownArrow) || vertical <-0.2f) {
            DownOnClick();
        } 
        else if (Input.GetKeyDown(KeyCode.Tab) ) {
            OnClickSelect(selectTab);
        }

    }
    void LeftOnClick() {
        // A direction blocked in notDirection is still followed if an explicit neighbour is set.
        if (notDirection.Left && nextbutton.leftButton == null) {
            return;
        }
        SelectButton nearest = null;
        // The nearest search runs only when no explicit neighbour exists. When a link exists,
        // nearest stays null, and the fallback call below does nothing.
        if (nextbutton.leftButton == null) {
            nearest = Get(Vector3.left, true, transform);
        }
        // In a vertical list, left/right stays in the row and does not scroll; in a horizontal
        // list, left means scrolling back.
        if (moveement == Movement.Vertical) {
            if (!OnClickSelect(nextbutton.leftButton)) {
                OnClickSelect(nearest);
            }
        }else {
            if (!IsMoveToUp(nextbutton.leftButton)) {
                IsMoveToUp(nearest);
            }
        }
    }
    void RightOnClick() {

        if (notDirection.Right && nextbutton.rightButton == null) {
            return;
        }
        SelectButton nearest = null;
        if (nextbutton.rightButton == null) {
            nearest = Get(Vector3.right, true, transform);
        }
        if (moveement == Movement.Vertical) {
            if (!OnClickSelect(nextbutton.rightButton)) {
                OnClickSelect(nearest);
            }
        } else {
            if (!IsMoveToDown(nextbutton.rightButton)) {
                IsMoveToDown(nearest);
            }
        }
    }
    void UpOnClick() {

        if (notDirection.UP && nextbutton.upButton == null) {
            return;
        }
        SelectButton nearest = null;
        if (nextbutton.upButton == null) {
            nearest = Get(Vector3.up, false, transform);
        }
        if (moveement == Movement.Vertical) {
            if (!IsMoveToUp(nextbutton.upButton)) {
                IsMoveToUp(nearest);
            }
        }else {
            if (!OnClickSelect(nextbutton.upButton)) {
                OnClickSelect(nearest);
            }
        }

    }
    void DownOnClick() {

        if (notDirection.Down && nextbutton.downButton == null) {
            return;
        }
        SelectButton nearest = null;
        if (nextbutton.downButton == null) {
            nearest = Get(Vector3.down, false, transform);
        }
        if (moveement == Movement.Vertical) {
            if (!IsMoveToDown(nextbutton.downButton)) {
                IsMoveToDown(nearest);
            }
        }else {
            if (!OnClickSelect(nextbutton.downButton)) {
                OnClickSelect(nearest);
            }
        }
    }
    bool IsMoveToDown(SelectButton name){
        // Unity's object truth test treats destroyed buttons as missing. At the end of the slider
        // (notMove ≥ 1) no move happens and false is returned.
        if (name && name.isCannotButton ) {
            if (isHaveSlider) {
                if (notMove >=1) {
                    return false;
                }
                // For example, notMove 0.3 with a step of 0.1 targets 0.4.
                moveTo = notMove + MoveDistance;
            }
            OnClickNet(name);
            return true;

        }
        return false;

    }
    
    bool IsMoveToUp(SelectButton name) {
        if (name && name.isCannotButton) {
            if (isHaveSlider) {
                // At the start of the slider no move happens, so the caller's fallback is tried
                // and also refused.
                if (notMove <=0) {
                    return false;
                }
                moveTo = notMove - MoveDistance;
            }
            OnClickNet(name);
            return true;
        }
        return false;
    }

    bool OnClickSelect(SelectButton name) {
        if (name && name.isCannotButton) {
            IsShow(name, false);
            return true;
        }
        return false;
    }

    void OnClickNet(SelectButton name) {
        // moveTo is clamped to [0, 1] and becomes the new slider target passed to the next button.
        // The next button's Select then turns its own ismove on.
        ismove = false;
        if (moveTo <0) {
            moveTo = 0;
        }
        if (moveTo>1) {
            moveTo = 1;
        }
        notMove = moveTo;
        IsShow(name, true);
    }

    /// <summary>
    /// attribute value into the object
    /// 属性值到对象对象中
    /// </summary>
    public void IsShow(SelectButton name, bool show) {
        if (isNGUI) {
            // A disabled NGUI button refuses focus, and this button keeps isSelect.
            if (name.GetComponent<UIButton>() && !name.GetComponent<UIButton>().isEnabled) {
                return;
            }
            UICamera.currentScheme = UICamera.ControlScheme.Controller;
            UICamera.selectedObject = name.gameObject;
        }
        if (isBgSelect) {
            SelectBG.SetActive(false);
        }
        isSelect = false;
        // This button stops reading input before the target gets focus, so at most one button is
        // handled per key press.
        name.Select(notMove, show, isAgainDiatance);
    }
    /// <summary>
    /// Data to remove the object acquires itself
    /// 数据移动对象获取自己是
    /// </summary>
    /// <param name="move">moving value</param>
    /// <param name="ismove">need to move whether</param>
    public void Select(float move, bool ismove, bool isAgainDiatance) {
        this.ismove = ismove;
        notMove = move;
        if (isHaveSlider && isAgainDiatance) {
            FindGameObject();
        }
        if (isBgSelect) {
            SelectBG.SetActive(true);
        }
        // The target reads input only after stopTime, so the axis still held does not move focus
        // again in the same gesture.
        Invoke("OKMove", stopTime);
    }

    private void OKMove() {
        isSelect = true;
    }
    public void OnClick() {

        if (NGUITools.GetActive(this) && NGUITools.GetActive(onClick) && isNGUI) {
            UICamera.currentScheme = UICamera.ControlScheme.Controller;
        }
        UICamera.selectedObject = gameObject;
    }


    /// <summary>
    ///Look for the nearest widget UI, no parameters to find the basic around the
    /// 找到最近的小部件用户界面，不指定参数周围的基本查找
    /// </summary>
    protected SelectButton Get(Vector3 myDir, bool horizontal,Transform tr) {

        // The direction is turned into world space, so rotated or scaled scroll views still search
        // along the button's own axes.
        myDir = tr.TransformDirection(myDir);
        Vector3 myPos = tr.position;
        float dist = float.MaxValue;

        SelectButton result = null;

        foreach (SelectButton ur in selectButton) {
        if (ur == this) {
            continue;
        }
        if (!ur.gameObject.activeSelf) {
            continue;
        }
        if (IsSameFather && ur.transform.parent != tr.parent) {
             continue;
        }
        // Calculate the distance as well as the angle between our object
        // the other object, making sure that we're rotating the vector
        // into a coordinate system local to this game object. This allows
        // scroll views to be taken into consideration, despite them making
        // their contents move and scale.

        Vector3 dir = ur.transform.position - myPos;
        float dot = Vector3.Dot(myDir, dir.normalized);
        // Candidates more than about 45° off the search direction are skipped (cos 45° ≈ 0.707).
        if (dot < 0.707f) {
            continue;
        }

        dir = tr.InverseTransformDirection(dir);
        // The component across the search axis is doubled, so items off the line count as farther.
        // Moving right, a button at local (2, 1) scores 4 + 4 = 8, while one at (3, 0) scores 9.
        if (horizontal) {
            dir.y *= 2f;
        } else {
            dir.x *= 2f;
        }
        float mag = dir.sqrMagnitude;

        // Equal distances do not skip, so on a tie the later button in the list wins.
        if (mag >dist) {
            continue;
        }

        result = ur;
        dist = mag;
        }

        return result;
    }

	int indexNumber;
    private GameObject onClick;

    float notMove;
    float moveTo ;
    void FindGameObject() {
        // A local list that is kept apart from the static registry holds the chain of buttons
        // found below this one.
        List<SelectButton> selectButton  = new List<SelectButton>();
        bool isDown;
        if (moveement == Movement.Vertical) {
            isDown = true;
        } else {
            isDown = false;

        }

        int count = transform.parent.childCount;
        // An odd child count keeps the full count as the number of steps; an even count is halved.
        if (count %2 != 0) {
            count = count / 1;
        } else {
            count = count / 2;
        }
        for (int index = 0; index <count; index++) {
            Transform tr = transform;
            // Each search starts from the last button found, walking the list one item at a time.
            if (selectButton.Count >0) {
                tr = selectButton[selectButton.Count - 1].transform;
            }
            SelectButton temp = Get(Vector3.down, isDown, tr);
            if (temp) {
                selectButton.Add(temp);
            }
        }
        count = count - selectButton.Count;
        // The slider is placed so the buttons below fit. With count 5 and 2 found, notMove = 2 ×
        // MoveDistance. Clearing isAgainDiatance makes this run only once per selection.
        notMove = (count-1) * MoveDistance;
        ismove = true;
        isAgainDiatance = false;
    }
}
