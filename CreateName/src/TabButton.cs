/*
 * Moves a highlight between tabs from directional input. TabButton holds each tab's four
 * neighbours plus gold and diammond panels, and TabType passes selection to a neighbour when a
 * direction method is called on the selected tab.
 */
using UnityEngine;

[System.Serializable]
public class TabButton {
	public TabType UpButton;
	public TabType DownButton;
	public TabType LeftButton;
	public TabType RightButton;
	public GameObject gold;
	public GameObject diammond;
}

public class TabType: MonoBehaviour{
	public TabButton tabButton;
	public bool isSelect;
	/// <summary>
	/// When set, Left shows the gold panel and Right the diammond panel before moving.
	/// </summary>
	public bool cut;
	
	private GameObject bg;
	
	void Awake(){
		bg = transform.Find("BG").gameObject;
	}
	
	void OnEnable(){
		if(isSelect){
			bg.SetActive(true);
		}
	}
	
	public void UpDown(){
		if(!isSelect){ return ;}
		SelectButton(tabButton.UpButton);
	}
	
	public void DownDown(){
		if(!isSelect){ return ;}
		SelectButton(tabButton.DownButton);
	}
	
	public void LeftDown(){
		if(!isSelect){ return ;}
		if(cut){
			tabButton.gold.SetActive(true);
			tabButton.diammond.SetActive(false);
			SelectButton(tabButton.LeftButton);
		}else{
			SelectButton(tabButton.LeftButton);
		}
	}
	
	public void RightDown(){
		if(!isSelect){ return ;}
		if(cut){
			tabButton.diammond.SetActive(true);
			tabButton.gold.SetActive(false);
			SelectButton(tabButton.RightButton);
			
		}else{
			SelectButton(tabButton.RightButton);
		}
	}
	
	/// <summary>
	/// A null neighbour leaves selection unchanged; otherwise this tab drops selection and the
	/// target lights its BG immediately.
	/// </summary>
	public void SelectButton(TabType button){
		if(button == null){ return; }
		isSelect = false;
		bg.SetActive(false);
		button.Select();
	}
	
	/// <summary>
	/// isSelect turns true only after 0.2 s, so the new tab ignores direction calls during that
	/// gap.
	/// </summary>
	public void Select(){
		bg.SetActive(true);
		Invoke("Delayed", 0.2f);
	}
	
	private void Delayed(){
		isSelect = true;
	}
}
