/*
 * Runs one puzzle stage on top of GameManager. Taps on 3D objects reach Gimmic, which picks a
 * handler by the object's name. Handlers swap item names in item.item_state, toggle scene objects
 * and open item or text popups. Timed steps run as coroutines wrapped in EventMode(true) and
 * EventMode(false). Progress lives in scene state, such as active flags and enabled renderers or
 * colliders, together with the inventory, so handlers check these before acting. The intro and
 * clear letters advance through in_letter_flg and out_letter_flg, driven by ReadLetter,
 * St07_LetterNext and BackBtnAction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Manager07 : GameManager {
	public GameObject st07_leaflet;
	public GameObject st07_key;
	public GameObject[] st07_up_leaflet;
	public GameObject[] st07_box_open;
	public GameObject[] st07_basket_lock;
	public GameObject st07_plate;
	public GameObject st07_front_open;
	public GameObject st07_bottle;
	public GameObject st07_remove_water;
	public GameObject st07_screw;
	public GameObject[] st07_up_bottle;
	public GameObject[] st07_handle;
	public GameObject st07_stepladder;
	public GameObject st07_bike;
	public GameObject st07_bike_front;
	public GameObject st07_box;
	public GameObject st07_set_stepladder;
	public GameObject st07_set_stepladder_sub;
	public St08_Input st07_input;
	public GameObject[] st07_input_btn;
	public GameObject st07_input_error;
	public GameObject st07_input_obj;
	public GameObject st07_handle_screw;
	public GameObject[] st07_handle_screw_dummy;
	public GameObject st07_tablet;
	public LetterEvent st02_ev_letter;

	bool screw_get = false;

	int get_leafret;		// 回転：0 初期 1 リーフレット取得直後　2 表示終了時 3 回転終了
	/// <summary>
	/// Intro letter state: 1 means show it on the next ReadLetter call, 2 means it is showing, 3
	/// means it was hidden and the intro text shown. The clear letter uses out_letter_flg with
	/// states 1 to 4 in the same way.
	/// </summary>
	int in_letter_flg;			//	イントロ
	int out_letter_flg;         //  クリア
	
	protected override IEnumerator Start () {
		ItemGet("item_driver_01", false);

		// The move tool and top limiter are set only after the base startup coroutine has
		// finished.
		yield return StartCoroutine(base.Start ()); 

		ui.tool.move.obj.SetActive(true);
		btn.top_limiter = true;

		// State 1 makes this ReadLetter call take the branch that shows the intro letter.
		in_letter_flg = 1;
		StartCoroutine(ReadLetter());
	}

	protected override void StageUpdate(){

	}

		//オブジェクトタップ時の処理
	protected override void Gimmic(Transform obj3d = null, Transform obj2d = null){
		base.Gimmic(obj3d, obj2d);

		string key_3d = "";
		string key_2d = "";

		if (obj3d != null) {
			key_3d = obj3d.name;

			// Matching is by exact GameObject name, so a renamed scene object falls through to
			// default and does nothing.
			switch (key_3d) {
				case "Up_Box_02_Open":
					TextClose ();
					St07_Box_Open (true);
					break;
				case "Up_Box_02_Close":
					TextClose ();
					St07_Box_Open (false);
					break;
				case "Up_Box_02_":
					GetLeaflet ();
					break;
				case "St07_Leaflet":
					GetLeaflet ();
					break;
				case "Up_Leaflet_01":
					TextClose ();
					St07_Leaflet_Open (true);
					break;

				case "St07_Key":
					GetKey ();
					break;
				case "St07_Basket_LockOpen":
					UseKey ();
					break;

				case "St07_Plate":
					TextClose ();
					RemovePlate ();
					break;

				case "St07_Bottle":
					GetBottle ();
					break;
				case "Up_Botole_Top_01":
					OpenBottle ();
					break;
				case "St07_RemoveWater":
					UseBottle ();
					break;

				case "St07_Screw":
					StartCoroutine (GetScrew ());
					break;
				case "St07_Up_Closet_Handle":
					UseScrew ();
					break;
				
				case "St07_Stepladder":
					GetStepladder ();
					break;
				case "Up_Stepladder_01":
					OpenStepladder ();
					break;

				case "St07_Box":
					GetBox ();
					break;

				case "St07_Set_Stepladder":
					SetStepladder();
					break;
				
				case "St07_Set_Sub":
					SetSubStepladder ();
					break;

				case "St07_Input":
					TextClose ();
					break;
				
				case "St07_Letter":
					// ReadLetter checks the intro states first, so this shows the clear letter
					// only once in_letter_flg is past 2.
					out_letter_flg = 1;
					StartCoroutine(ReadLetter());
					break;



				default:
					break;
			}
		}


		if (obj2d != null) {
			key_2d = obj2d.name;
		}
	}
		
		//場所ナビイベント(起動時、直後の移動後)
		public override void LocationEvent(int screen_num){
			switch(screen_num){
			case 0:		//背景 : タップ説明メッセージ

				break;
			case 1:		//選択テキスト: 説明用
				break;
			}
		}

		//タップボタン（テキスト進める） : いらない場合も消さない。
		public override void TapBtnAction(){
		base.TapBtnAction ();
		string txt = ui.text.text_gimmic;

	
	}

		//戻るボタン（テキスト戻る） : いらない場合も消さない。
		public override void BackBtnAction(){
		base.BackBtnAction ();
		// Each back press advances a letter only when a flag is in a state ReadLetter handles. For
		// example, intro state 2 hides the letter, while clear state 2 does nothing here.
		StartCoroutine(ReadLetter());
		// In clear state 3, the coroutine above stops at LetterHide before it sets clear_flg, so
		// StageClear starts on a later back press.
		if (clear_flg) {
			StartCoroutine (StageClear());
		}

		// The first back press after startup releases the top limiter once and marks the intro as
		// seen.
		if (intro_flg == false) {
			btn.top_limiter = false;
			intro_flg = true;
		}

		if (st07_up_leaflet [1].activeSelf) {
			// Closes the opened leaflet view without sound.
			St07_Leaflet_Open (false, false);
		}
		// After GetLeaflet sets 1, the first back press shows stage text 12 and moves to 2. The
		// second releases the limiter and moves to 3.
		if (get_leafret == 1) {
			UpscreenShow ("TextUp", "upscreen");
			TextShow ("Stage", 12);
			get_leafret = 2;
		} else if (get_leafret == 2) {
			btn.top_limiter = false;
			get_leafret = 3;
		}
	}
	// レター
	public IEnumerator ReadLetter(){
	// The else-if chain makes each call do exactly one step. Intro states take priority over clear
	// states.
	if (in_letter_flg == 1) {
			in_letter_flg = 2;

			EventMode (true);
			//名前トリップ
			UpscreenClose ();
			UpscreenShow ("St01_ImpLetter", "upscreen");

			// Pause after opening the letter upscreen and before the letter animation starts.
			yield return new WaitForSeconds (0.5f);

			yield return StartCoroutine (st02_ev_letter.LetterShow (0));
		}else if(in_letter_flg == 2){
			in_letter_flg = 3;
				
			yield return StartCoroutine (st02_ev_letter.LetterHide ());

			EventMode (false);
			UpscreenClose ();
			UpscreenShow ("TextUp", "upscreen");
			TextShow ("Intro", 0);
		}else if(out_letter_flg == 1){	//クリア時
			out_letter_flg = 2;

			EventMode (true);
			//名前トリップ
			UpscreenClose ();
			UpscreenShow ("St01_ImpLetter", "upscreen");

			yield return new WaitForSeconds(0.5f);

			yield return StartCoroutine (st02_ev_letter.LetterShow (1));
		}else if(out_letter_flg == 3){
			out_letter_flg = 4;

			yield return StartCoroutine (st02_ev_letter.LetterHide ());

			EventMode (false);
			btn.top_limiter = true;
				UpscreenClose ();
				UpscreenShow ("TextUp", "upscreen");
				TextShow ("Clear", 0);

				clear_flg = true;
		}
	}

	public void St07_LetterNext(){
		AudioController.Play ("st08_letter_02");

		// During the intro, one press hides the letter. The clear letter needs two presses: the
		// first switches its text (2 to 3), and the second calls ReadLetter to hide it.
		if (in_letter_flg == 2) {
			StartCoroutine (ReadLetter ());
		} else if (out_letter_flg == 2) {
			out_letter_flg = 3;

			//テキスト切り替え
			st02_ev_letter.LetterText ();
		}else if(out_letter_flg == 3){
			StartCoroutine (ReadLetter ());
		}
	}
		

	// ゲットリーフレット
	public void GetLeaflet(){
		st07_leaflet.SetActive (false);
		// The limiter stays on until the second back press after pickup (see get_leafret).
		btn.top_limiter = true;
		ItemGet ("item_leaflet_01", true);

		UpscreenShow ("item_leaflet_01", "upscreen");
		TextShow ("Item", 0);

		get_leafret = 1;
	}

	// リーフレットを開く
	public void St07_Leaflet_Open(bool open, bool sound=true){
		// Index 0 is the closed leaflet and index 1 the open one; exactly one is active.
		st07_up_leaflet[0].SetActive(!open);
		st07_up_leaflet[1].SetActive(open);
	}
	// ゲットキー
	public void GetKey(){
		st07_key.SetActive (false);
		// Taking the key also replaces item_leaflet_01 with item_leaflet_02.
		ItemUse ("item_leaflet_01");
		ItemGet ("item_leaflet_02", false);
		ItemGet ("item_key_03", true);

		UpscreenClose ();
		UpscreenShow ("item_key_03", "upscreen");
		TextShow ("Item", 2);
	}
	// キーで開く
	public void UseKey(){
		// Needs item_key_03 in the inventory; without it, stage text 0 is shown.
		if (item.item_state.Contains ("item_key_03")) {
			ItemUse ("item_key_03");
			TextClose ();
			StartCoroutine(OpenLock());
		} else {
			TextShow ("Stage", 0);
		}
	}
	//鍵を開ける
	IEnumerator OpenLock(){
		EventMode (true);
		yield return new WaitForSeconds (1f);
		AudioController.Play ("comm_key");
		// Enabling the renderer and disabling the collider marks a spot as done and stops repeat
		// taps. The same pattern appears in later handlers.
		st07_basket_lock [0].GetComponent<SpriteRenderer> ().enabled = true;
		st07_basket_lock[0].GetComponent<Collider>().enabled = false;
		yield return new WaitForSeconds (1f);
		st07_basket_lock[1].GetComponent<Collider>().enabled = false;
		// The plate becomes tappable only after both lock colliders are off.
		st07_plate.SetActive (true);
		EventMode (false);
		UpscreenClose ();
		UpscreenShow ("Sc00_Basket", "upscreen");
	}

	//プレートをとる
	public void RemovePlate(){
		AudioController.Play ("comm_put");
		st07_plate.SetActive (false);
		// Removing the plate reveals the front opening and the bike.
		st07_front_open.SetActive (true);
		st07_bike.SetActive (true);
	}
	//ボトル取る
	public void GetBottle(){
		st07_bottle.GetComponent<SpriteRenderer> ().enabled = true;
		st07_bottle.GetComponent<Collider> ().enabled = false;
		st07_bike_front.SetActive (true);
		// Marks the bottle spot as done and reveals the bike front before adding the bottle.
		ItemGet ("item_botole_01", true);

		UpscreenShow ("item_botole_01", "upscreen");
		TextShow ("Item", 4);
	}
	
	//ボトルを開ける
	public void OpenBottle(){
		// Opening turns item_botole_01 into item_botole_02.
		ItemUse ("item_botole_01");
		ItemGet ("item_botole_02", false);

		UpscreenClose ();
		UpscreenShow ("item_botole_02", "upscreen");
		TextShow ("Item", 6);
	}
	//水を抜く
	public void UseBottle(){
		// Only the opened bottle (item_botole_02) drains the water.
		if (item.item_state.Contains ("item_botole_02")) {
			StartCoroutine (RemoveWater ());
		} else {

		}
	}
	// 水を抜く
	IEnumerator RemoveWater(){
		EventMode (true);
		AudioController.Play ("st07_water");
		st07_remove_water.GetComponent<SpriteRenderer> ().enabled = true;
		st07_remove_water.GetComponent<Collider> ().enabled = false;
		// After 1.5 seconds the water object is hidden and the bottle becomes item_botole_03.
		yield return new WaitForSeconds (1.5f);
		st07_remove_water.SetActive (false);
		EventMode (false);
		UpscreenClose ();
		ItemUse ("item_botole_02");
		ItemGet ("item_botole_03", true);
		UpscreenShow ("item_botole_03", "upscreen");
		TextShow ("Item", 8);
	}
	// ゲットスクリュー
	IEnumerator GetScrew(){
		EventMode (true);
		yield return new WaitForSeconds (1f);
		// Swaps the two bottle views for one second, then restores them before the screw is marked
		// taken.
		st07_up_bottle [0].SetActive (false);
		st07_up_bottle [1].SetActive (true);
		yield return new WaitForSeconds (1f);
		st07_up_bottle [0].SetActive (true);
		st07_up_bottle [1].SetActive (false);
		st07_screw.GetComponent<SpriteRenderer> ().enabled = true;
		st07_screw.GetComponent<Collider> ().enabled = false;
		EventMode (false);
		screw_get = true;
		ItemGet ("item_screw_01", true);

		UpscreenClose ();
		UpscreenShow ("item_screw_01", "upscreen");
		TextShow ("Item", 10);
	}
	//ハンドルを修理
	public void UseScrew(){
		// Two taps are needed. The first consumes item_screw_01, shows the handle screw and
		// returns. The second no longer finds the screw, so it reaches the else branch, which
		// needs the handle screw active and item_driver_01 (granted in Start).
		if (item.item_state.Contains ("item_screw_01")) {
			ItemUse ("item_screw_01");
			st07_handle_screw.SetActive (true);
			st07_handle_screw_dummy [0].SetActive (true);
			st07_handle_screw_dummy [1].SetActive (true);
			return;
		} else {
			if (st07_handle_screw.activeSelf && item.item_state.Contains ("item_driver_01")) {
				ItemUse ("item_screw_01");
				ItemUse ("item_driver_01");

				StartCoroutine (HandleKeep ());
			} else {
				TextShow ("Stage", 4);
			}
		}
	}

	//ハンドル修理
	IEnumerator HandleKeep(){
		EventMode (true);
		AudioController.Play ("st06_screw");
		yield return new WaitForSeconds (1f);
		// Hides the loose screw and its two dummies, then sets the handle objects to the repaired
		// state, moving the active collider from index 2 to index 3.
		st07_handle_screw.SetActive (false);
		st07_handle_screw_dummy [0].SetActive (false);
		st07_handle_screw_dummy [1].SetActive (false);
		st07_handle [0].GetComponent<SpriteRenderer> ().enabled = true;
		st07_handle [0].GetComponent<Collider> ().enabled = false;
		st07_handle [1].SetActive (true);
		st07_handle [2].GetComponent<Collider> ().enabled = false;
		st07_handle [3].GetComponent<Collider> ().enabled = true;
		st07_handle [4].SetActive (true);
		st07_handle [5].SetActive (false);
		yield return new WaitForSeconds (1f);
		UpscreenClose ();
		UpscreenShow ("Sc06_Closet", "upscreen");
		EventMode (false);
	}

	// ゲット梯子
	public void GetStepladder(){
		st07_stepladder.SetActive (false);
		// The folded ladder is item_stepladder_01; OpenStepladder turns it into
		// item_stepladder_02, which can be placed.
		ItemGet ("item_stepladder_01", true);
		UpscreenShow ("item_stepladder_01", "upscreen");
		TextShow ("Item", 12);
	}
	
	//梯子を広げる
	public void OpenStepladder(){
		ItemUse ("item_stepladder_01");
		ItemGet ("item_stepladder_02", true);
		UpscreenClose ();
		UpscreenShow ("item_stepladder_02", "upscreen");
		TextShow ("Item", 14);
	}
	// 梯子を置く
	public void SetStepladder(){
		// Placing the ladder disables the tablet collider and hides the sub spot, so it can be
		// placed only once.
		if (item.item_state.Contains ("item_stepladder_02")) {
			AudioController.Play ("comm_put");
			ItemUse ("item_stepladder_02");

			st07_set_stepladder.GetComponent<Collider> ().enabled = false;
			st07_set_stepladder.GetComponent<SpriteRenderer> ().enabled = true;
			st07_tablet.GetComponent<Collider> ().enabled = false;
			st07_set_stepladder_sub.SetActive (false);
		}
	}
	
	// 梯子を置く(サブ)
	public void SetSubStepladder(){
		// Same result as SetStepladder, but without the opened ladder it shows common text 14.
		if (item.item_state.Contains ("item_stepladder_02")) {
			AudioController.Play ("comm_put");
			ItemUse ("item_stepladder_02");

			st07_set_stepladder.GetComponent<Collider> ().enabled = false;
			st07_set_stepladder.GetComponent<SpriteRenderer> ().enabled = true;
			st07_tablet.GetComponent<Collider> ().enabled = false;
			st07_set_stepladder_sub.SetActive (false);
		} else {
			UpscreenShow ("TextUp", "upscreen");
			TextShow ("Common", 14);
		}
	}
	
	//箱を取る
	public void GetBox(){
		// The ladder spot's enabled renderer shows that the ladder was placed; without it, stage
		// text 8 is shown.
		if (st07_set_stepladder.GetComponent<SpriteRenderer> ().enabled) {
			st07_box.GetComponent<Collider> ().enabled = false;
			st07_box.GetComponent<SpriteRenderer> ().enabled = true;
			ItemGet ("item_box_02", true);

			UpscreenShow ("item_box_02", "upscreen");
			TextShow ("Item", 16);
		} else {
			UpscreenShow ("TextUp", "upscreen");
			TextShow ("Stage", 8);
		}
	}

	// 入力ボタン
	public void Input_Btn(int num){
		// num indexes st07_input_btn and goes on to St08_Input.ToggleInput, so it must be a valid
		// index into that array.
		TextClose ();

		StartCoroutine (InputPush (num));
	}
	IEnumerator InputPush(int num){
		SpriteRenderer sprt = st07_input_btn [num].GetComponent<SpriteRenderer> ();
		sprt.enabled = true;

		AudioController.Play ("comm_tenkey");

		// The button sprite flashes for 0.05 seconds before the input is passed on.
		yield return new WaitForSeconds (0.05f);

		sprt.enabled = false;
		st07_input.ToggleInput (num);
	}

	public void InputClear(){
		// Starts the box-opening sequence.
		StartCoroutine (OpenBox ());
	}
	// ボックスを開く
	IEnumerator OpenBox(){
		EventMode (true);

		AudioController.Play ("comm_clear");
		yield return new WaitForSeconds (1f);
		EventMode (false);
		UpscreenClose ();
		UpscreenShow ("item_box_02", "upscreen");
		TextShow ("Common", 24);

		// Hides the keypad and enables the open box view's collider so its contents can be tapped.
		st07_input_obj.SetActive (false);
		st07_box_open [1].GetComponent<Collider> ().enabled = true;
	}

	// ボックスを開く
	public void St07_Box_Open(bool open, bool sound=true){
		// Index 0 is the closed box and index 1 the open one; sound can be turned off for silent
		// switches.
		if (sound) {
			AudioController.Play ("st03_box");
		}
		st07_box_open[0].SetActive(!open);
		st07_box_open[1].SetActive(open);
	}
}
