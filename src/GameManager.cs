using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Base of every scene's manager: toolbars, text window, up-screen views, items held and the
/// screen lock, and the touch and back key that reach the stage through Gimmic and BackBtnAction.
/// </summary>
public abstract class GameManager : MonoBehaviour {
	[System.Serializable]
	public class Tool {
		public GameObject obj;
	}
	[System.Serializable]
	public class Tools {
		public Tool move = new Tool();
		public Tool top = new Tool();
		public Tool bottom = new Tool();
	}
	[System.Serializable]
	public class TextTable {
		public string kind;
		[TextArea(3, 3)] public string [] texts;
	}
	[System.Serializable]
	public class TextWindow {
		public GameObject obj;
		public UILabel label;
		public TextTable [] tables;
		/// <summary>Which text is shown, as kind_num; empty while the window is closed.</summary>
		public string text_gimmic = string.Empty;
	}
	[System.Serializable]
	public class UI {
		public Tools tool = new Tools();
		public TextWindow text = new TextWindow();
	}
	[System.Serializable]
	public class Btn {
		// While true no touch reaches Gimmic.
		public bool top_limiter;
		// While true the back key does nothing.
		public bool bottom_limiter;
	}
	[System.Serializable]
	public class Item {
		public List<string> item_state = new List<string>();
	}
	[System.Serializable]
	public class UpScreen {
		public GameObject [] sc07_mist;
		public List<GameObject> views = new List<GameObject>();
	}

	public UI ui = new UI();
	public Btn btn = new Btn();
	public Item item = new Item();
	public ScreenBlocker screen;
	public UpScreen up_screen = new UpScreen();
	public ClearManager clear;
	public GameObject main_camera;
	public bool intro_flg;
	public bool clear_flg;
	public bool ads_limiter;

	protected virtual IEnumerator Start () {
		screen.blocker.SetActive(true);
		StartLocationSet(GameEngine.stage_num);
		AdsInit();
		AudioController.PlayMusic("bgm_st" + GameEngine.stage_num.ToString("00"));
		yield return StartCoroutine(MainFadeIn(1.0f));
		yield return StartCoroutine(ToolbarIn());
		screen.blocker.SetActive(false);
	}

	protected virtual void Update () {
		StageUpdate();
		if(Input.GetKeyDown(KeyCode.Escape) && !btn.bottom_limiter){
			BackBtnAction();
		}
		// The blocker keeps touches off, but not the back key.
		if(Input.GetMouseButtonDown(0) && !btn.top_limiter && !screen.blocker.activeSelf){
			Ray ray = main_camera.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if(Physics.Raycast(ray, out hit)){
				Gimmic(hit.transform);
			}
		}
	}

	//---------- Stage固有更新処理 ----------
	protected abstract void StageUpdate ();

	//---------- Gimmic : 各ステージがタップされた物を処理する ----------
	protected virtual void Gimmic (Transform obj3d = null, Transform obj2d = null) {
	}

	//---------- 場所移動用タップ ----------
	public abstract void LocationEvent (int screen_num);

	// Every stage opens on its first screen.
	protected void StartLocationSet (int stage_num) {
		LocationEvent(0);
	}

	//---------- テキストウィンドウのボタン ----------
	public virtual void TapBtnAction () {
		TextClose();
	}

	//---------- バックキー処理 ----------
	public virtual void BackBtnAction () {
		UpscreenClose();
		TextClose();
	}

	public void ItemGet (string name, bool popup) {
		item.item_state.Add(name);
		if(popup){
			AudioController.Play("item_get");
		}
	}

	// An item that is not held is no error.
	public void ItemUse (string name) {
		item.item_state.Remove(name);
	}

	// place is the folder of the view: "upscreen" or "item".
	public void UpscreenShow (string name, string place) {
		GameObject view = Instantiate(Resources.Load<GameObject>(place + "/" + name));
		view.name = name;
		up_screen.views.Add(view);
	}

	public void UpscreenClose () {
		foreach(GameObject view in up_screen.views){
			Destroy(view);
		}
		up_screen.views.Clear();
	}

	public void TextShow (string kind, int num) {
		foreach(TextTable table in ui.text.tables){
			if(table.kind == kind){
				ui.text.label.text = table.texts[num];
			}
		}
		ui.text.text_gimmic = kind + "_" + num;
		ui.text.obj.SetActive(true);
	}

	public void TextClose () {
		ui.text.obj.SetActive(false);
		ui.text.text_gimmic = string.Empty;
	}

	// During an event nothing on the screen can be touched.
	public void EventMode (bool on) {
		ScreenActive(!on);
	}

	public void ScreenActive (bool active) {
		screen.blocker.SetActive(!active);
	}

	public IEnumerator MainFadeIn (float time) {
		yield return StartCoroutine(screen.blocker.GetComponent<ImageFade>().FadeReverse(time));
	}

	IEnumerator ToolbarIn () {
		ui.tool.top.obj.SetActive(true);
		ui.tool.bottom.obj.SetActive(true);
		StartCoroutine(ui.tool.top.obj.GetComponent<ImageFade>().FadeStart(0.5f));
		yield return StartCoroutine(ui.tool.bottom.obj.GetComponent<ImageFade>().FadeStart(0.5f));
	}

	public void AdsInit () {
		if(!ads_limiter){
			AdManager.Instance.BannerShow("上段バナー");
			AdManager.Instance.BannerShow("下段バナー");
		}
	}

	// Index 0 is the front view and 1 the other; exactly one is active.
	public void Sc07_Mist_Front (bool front, bool sound = true) {
		if(sound){ AudioController.Play("comm_switch"); }
		up_screen.sc07_mist[0].SetActive(front);
		up_screen.sc07_mist[1].SetActive(!front);
	}

	// scene is "Stage" and two digits; its number is kept for the next scene.
	public IEnumerator SceneMove (string scene) {
		ScreenActive(false);
		yield return StartCoroutine(screen.blocker.GetComponent<ImageFade>().FadeStart(1.0f));
		GameEngine.stage_num = int.Parse(scene.Substring("Stage".Length));
		SceneManager.LoadScene(scene);
	}

	public IEnumerator StageClear () {
		clear.StageSave();
		StartCoroutine(clear.ServerSend());
		yield return StartCoroutine(SceneMove("Stage" + (GameEngine.stage_num + 1).ToString("00")));
	}
}
