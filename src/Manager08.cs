/*
 * Runs the final stage by routing taps on named 3D objects to puzzle handlers, tracking progress
 * in private flags and driving timed coroutines for the tape, light, shelf, safe and ending. Items
 * are granted and consumed through ItemGet and ItemUse, and most handlers check item.item_state
 * before acting. Each letter dialogue is a state machine split between ReadLetter2, which opens
 * and closes the letter, and St02_LetterNext, which advances its text. in_letter_flg drives the
 * intro letter and out_letter_flg the later ones. GoEnging sets clear_flg, so the next back press
 * hands over to the result ending.
 */
using UnityEngine;
using System.Collections;

public class Manager08 : GameManager {
	public GameObject st08_tape;
	public GameObject st08_battery;
	public GameObject st08_key_01;
	public GameObject [] st08_box_open;
	public GameObject st08_empty;
	public GameObject st08_boxback;
	public GameObject [] st08_door;
	public GameObject [] st08_radio;
	public UI2DSprite st08_radiotext;
	public Sprite [] st08_radiotexts;
	public Sprite [] st08_radiotexts2;
	public GameObject st08_up_tape;
	public GameObject st08_set_battery;
	public GameObject st08_mist_light;
	public GameObject st08_shelf_key;
	public GameObject st08_safe_open_dummy;
	public GameObject st08_safe_open;
	public GameObject st08_shelf_open;
	public GameObject st08_input_obj;
	public GameObject sc00_shelf;
	public GameObject [] st08_letter;
	public GameObject [] st08_up_letter;
	public GameObject [] st08_letters;
	public GameObject [] st08_doors;
	public GameObject fade_white;
	public GameObject [] st08_steam;
	public GameObject [] st08_tableletter;
	public LetterEvent st02_ev_letter;
	public GameObject gradation;
	public ResultManager result_manager;
	/// <summary>
	/// Set once the box back has been lifted past local y 3.0, so StageUpdate hides it and shows
	/// its text only once.
	/// </summary>
	bool box_top_remove;
	/// <summary>
	/// 0 until a final letter is shown, 1 while the top tool panel is hidden for it, 2 after
	/// BackBtnAction has restored the panel.
	/// </summary>
	int last_letter;
	bool play_tape;
	/// <summary>
	/// True once the tape has been flipped by GetTape02. It selects the side B text in PlayTape and
	/// item_tape_02 in ReGetTape.
	/// </summary>
	bool tape_b;
	/// <summary>
	/// Set when Sc06_Radio is tapped and cleared on every back press. RadioText2 reads it to choose
	/// its closing line.
	/// </summary>
	bool up_radio;
	/// <summary>
	/// Intro letter step: 1 means open requested, 2 shown, 3 last text shown, 4 closed.
	/// </summary>
	int in_letter_flg;
	/// <summary>
	/// Later letter step: 1 to 6 is the first reading, with 6 waiting for a back press that sets 7.
	/// 8 to 12 is the second reading, and 7 is idle between readings.
	/// </summary>
	int out_letter_flg;
	
	protected override IEnumerator Start () {
		// Grants the box item without its get display before the base setup coroutine runs and is
		// awaited.
		ItemGet("item_box_02", false);
		yield return StartCoroutine(base.Start());
		// 3Dキューブ表示
		ui.tool.move.obj.SetActive(true);
		// 上スクリーンを押せなくする
		btn.top_limiter = true;
		// 手紙処理へ
		in_letter_flg = 1;
		// Runs the in_letter_flg 1 branch, which opens the intro letter. The following steps come
		// from St02_LetterNext and the back button.
		StartCoroutine(ReadLetter2());
	}
	
	protected override void StageUpdate () {
		// ダンボール上部分撤去
		if(!box_top_remove){
			// Polled every frame until the box back rises above local y 3.0. For example, a drag
			// to 3.01 hides it and shows Stage text 2 exactly once.
			float y = st08_boxback.transform.localPosition.y;
			if(y > 3.0f){
				box_top_remove = true;
				st08_boxback.SetActive(false);
				TextShow("Stage", 2);
			}
		}
	}
	
	protected override void Gimmic (Transform obj3d = null, Transform obj2d = null) {
		base.Gimmic(obj3d, obj2d);
		// Dispatches on the tapped 3D object's name. Names that are not listed only get the base
		// handling.
		if(obj3d != null){
			string obj3d_name = obj3d.name;
			switch(obj3d_name){
				case "Up_Box_02_Open":
					TextClose();
					St08_Box_Open(false, true);
					break;
				case "Up_Box_02_Close":
					TextClose();
					// A still-enabled tape collider means the tape has not been taken yet, since
					// GetTape disables it, so the lid opens. Otherwise the emptied inside view is
					// shown.
					if(st08_tape.GetComponent<Collider>().enabled){
						St08_Box_Open(true);
					}else{
						TextClose();
						St08_Box_Back();
					}
					break;
				case "St08_Tape":
					GetTape();
					break;
				case "St08_Radio_01":
					UseTape();
					break;
				case "Sc06_Radio":
					// Only marks that the radio view is up. RadioText2 checks this flag and the
					// next back press clears it.
					up_radio = true;
					break;
				case "Sc06_Up_Radio":
					ReGetTape();
					break;
				case "Up_Tape_01":
					GetTape02();
					break;
				case "St08_Empty":
					TextClose();
					St08_Box_Back();
					break;
				case "St08_Battery":
					GetBattery();
					break;
				case "St08_Key":
					GetKey01();
					break;
				case "Sc07_Mist_Battery":
					UseBattery();
					break;
				case "St08_Shelf_key":
					UseKey01();
					break;
				case "St08_Open_Safe":
					TextClose();
					St08_Safe_Open(true);
					break;
				case "St08_Open_Shelf":
					TextClose();
					St08_Safe_Open(false);
					break;
				case "St08_Letter":
					GetLetter();
					break;
				case "Up_Letter_01":
					// Starts the second letter path at step 1, where ReadLetter2 swaps
					// item_letter_01 for item_letter_02.
					out_letter_flg = 1;
					StartCoroutine(ReadLetter2());
					break;
				case "Up_Letter_02":
					GetKeyRibbon();
					break;
				case "Up_Letter_03":
					// Step 8 replays the letter with text_point moved to 2. After it ends the flag
					// returns to 7, so this can be repeated.
					out_letter_flg = 8;
					StartCoroutine(ReadLetter2());
					break;
				case "St08_Up_Letter_01":
					// Each of the four up letters opens its own index in st08_letter and
					// st08_up_letter. The fifth assembles letters instead.
					OpenLetters(0);
					break;
				case "St08_Up_Letter_02":
					OpenLetters(1);
					break;
				case "St08_Up_Letter_03":
					OpenLetters(2);
					break;
				case "St08_Up_Letter_04":
					OpenLetters(3);
					break;
				case "St08_Up_Letter_05":
					CollectLetter();
					break;
				case "St08_Door_02":
					UseKey02();
					break;
			}
		}
		if(obj2d != null){
			string obj2d_name = obj2d.name;
		}
	}
	
	/**
	 * 画面切替え時にする処理
	 */
	public override void LocationEvent (int screen_num) {
		switch (screen_num) {
			case 0:
				break;
			case 1:
				break;
		}
	}
	
	/**
	 * 決定ボタン押下時の処理
	 */
	public override void TapBtnAction () {
		base.TapBtnAction();
		string txt = ui.text.text_gimmic;
	}
	
	/**
	 * バックボタン押下時の処理
	 */
	public override void BackBtnAction () {
		base.BackBtnAction();
		// Called on every back press. ReadLetter2 only acts when a flag sits at 1, 3, 5, 8 or 12,
		// so this also closes a letter whose last text is showing.
		StartCoroutine(ReadLetter2());
		// The first back press after the intro releases the top screen lock set in Start.
		if (!intro_flg) {
			btn.top_limiter = false;
			intro_flg = true;
		}
		// Set at the end of GoEnging. The next back press hides the play screens and hands over to
		// the result ending.
		if(clear_flg){
			ads_limiter = true;
			ui.tool.bottom.obj.SetActive(false);
			screen.gameObject.SetActive(false);
			gradation.SetActive(false);
			main_camera.GetComponent<Camera>().backgroundColor = Color.black;
			StartCoroutine(result_manager.Ending_01());
		}
		// Any open box view, whether lid open or inside, is closed silently. St08_Box_Open(false)
		// also hides index 2.
		if(st08_box_open[0].activeSelf || st08_box_open[2].activeSelf){
			St08_Box_Open(false, false);
		}
		if(st08_shelf_open.activeSelf){
			St08_Safe_Open(false, false);
		}
		if(up_radio){
			up_radio = false;
		}
		// Step 6 is reached when the first letter closes with the top screen locked. This back
		// press unlocks it and moves to the idle step 7.
		if(out_letter_flg == 6){
			btn.top_limiter = false;
			out_letter_flg = 7;
		}
		// Restores, once, the top tool panel that was hidden while a final letter was shown.
		if(last_letter == 1){
			last_letter = 2;
			ui.tool.top.obj.SetActive(true);
		}
	}
	
	
	/**
	 * 手紙を読む
	 */
	public IEnumerator ReadLetter2(){
		// in_letter_flg is tested first, so once the intro reaches 4 only the out_letter_flg
		// branches can run. Each branch moves its flag on before the first yield, so a second call
		// during the waits finds no matching step.
		if(in_letter_flg == 1){
			in_letter_flg = 2;
			EventMode(true);
			UpscreenClose();
			UpscreenShow("St01_ImpLetter", "upscreen");
			// A half-second pause after switching the upscreen, before the letter animation
			// starts.
			yield return new WaitForSeconds(0.5f);
			yield return StartCoroutine(st02_ev_letter.LetterShow(0));
		}else if(in_letter_flg == 3){
			in_letter_flg = 4;
			yield return StartCoroutine(st02_ev_letter.LetterHide());
			EventMode(false);
			UpscreenClose();
			UpscreenShow("TextUp", "upscreen");
			TextShow("Intro", 0);
		}else if(out_letter_flg == 1){
			out_letter_flg = 2;
			EventMode(true);
			// The read letter becomes item_letter_02 without the get display.
			ItemUse("item_letter_01");
			ItemGet("item_letter_02", false);
			UpscreenClose();
			UpscreenShow("St08_ImpLetter", "upscreen");
			yield return new WaitForSeconds(0.5f);
			yield return StartCoroutine(st02_ev_letter.LetterShow(2));
		}else if(out_letter_flg == 5){
			out_letter_flg = 6;
			yield return StartCoroutine(st02_ev_letter.LetterHide());
			EventMode(false);
			// Keeps the top screen locked until BackBtnAction sees step 6.
			btn.top_limiter = true;
			UpscreenClose();
			UpscreenShow("TextUp", "upscreen");
			TextShow("Letter", 0);
		}else if(out_letter_flg == 8){
			out_letter_flg = 9;
			st02_ev_letter.text_point = 2;	// セリフ格納配列ポイント変更
			EventMode(true);
			UpscreenClose();
			UpscreenShow("St08_ImpLetter", "upscreen");
			yield return new WaitForSeconds(0.5f);
			yield return StartCoroutine(st02_ev_letter.LetterShow(2));
		}else if(out_letter_flg == 12){
			// Returns to the idle step 7 rather than a new value, which leaves Up_Letter_03 usable
			// again.
			out_letter_flg = 7;
			yield return StartCoroutine(st02_ev_letter.LetterHide());
			EventMode(false);
			UpscreenClose();
			UpscreenShow("TextUp", "upscreen");
			TextShow("Stage", 18);
		}
	}
	
	/**
	 * 手紙に表示されているメッセージを送る
	 */
	public void St02_LetterNext(){
		// Each tap plays the page sound. It then either shows the next letter text or, on a last
		// step (in 3, out 5 or 12), asks ReadLetter2 to close. The intro has one text advance;
		// each later reading has three (2 to 5 and 9 to 12).
		AudioController.Play("st08_letter_02");
		if(in_letter_flg == 2){
			in_letter_flg = 3;
			st02_ev_letter.LetterText();
		}else if(in_letter_flg == 3){
			StartCoroutine(ReadLetter2());
		}else if(out_letter_flg == 2){
			out_letter_flg = 3;
			st02_ev_letter.LetterText();
		}else if(out_letter_flg == 3){
			out_letter_flg = 4;
			st02_ev_letter.LetterText();
		}else if(out_letter_flg == 4){
			out_letter_flg = 5;
			st02_ev_letter.LetterText();
		}else if(out_letter_flg == 5){
			StartCoroutine(ReadLetter2());
		}else if(out_letter_flg == 9){
			out_letter_flg = 10;
			st02_ev_letter.LetterText();
		}else if(out_letter_flg == 10){
			out_letter_flg = 11;
			st02_ev_letter.LetterText();
		}else if(out_letter_flg == 11){
			out_letter_flg = 12;
			st02_ev_letter.LetterText();
		}else if(out_letter_flg == 12){
			StartCoroutine(ReadLetter2());
		}
	}
	
	/**
	 * ダンボール開ける閉める
	 */
	public void St08_Box_Open(bool open, bool sound = true){
		// open true shows index 0 and hides 1, and false does the reverse. Index 2, the inside
		// view, is hidden in both cases.
		if(sound){ AudioController.Play("st03_box"); }
		st08_box_open[0].SetActive(open);
		st08_box_open[1].SetActive(!open);
		st08_box_open[2].SetActive(false);
	}
	
	/**
	 * ダンボール内部を閉める
	 */
	public void St08_Box_Back(bool sound = true){
		// Shows only index 2 and hides both lid states.
		if(sound){ AudioController.Play("comm_put"); }
		st08_box_open[0].SetActive(false);
		st08_box_open[1].SetActive(false);
		st08_box_open[2].SetActive(true);
	}
	
	/**
	 * カセットテープを手に入れる
	 */
	public void GetTape(){
		// Disabling this collider is what Up_Box_02_Close later checks to tell that the tape was
		// taken.
		st08_tape.GetComponent<Collider>().enabled = false;
		st08_empty.SetActive(true);
		ItemGet("item_tape_01", true);
		UpscreenClose();
		UpscreenShow("item_tape_01", "upscreen");
		TextShow("Item", 0);
	}
	
	/**
	 * カセットテープを使用する
	 */
	public void UseTape(){
		// Side A is used first if both sides are held. With neither, the tap does nothing.
		if(item.item_state.Contains("item_tape_01")){
			ItemUse("item_tape_01");
			TextClose();
			StartCoroutine(PlayTape());
		}else if(item.item_state.Contains("item_tape_02")){
			ItemUse("item_tape_02");
			TextClose();
			StartCoroutine(PlayTape());
		}
	}
	
	/**
	 * カセットラジオを再生する
	 */
	private IEnumerator PlayTape(){
		// Input is blocked for the three 1.5 s stages, 4.5 s in all. It is then released while the
		// text coroutine keeps running on its own.
		EventMode(true);
		AudioController.Play("st08_tape_01");
		st08_radio[0].GetComponent<SpriteRenderer>().enabled = true;
		st08_radio[0].GetComponent<Collider>().enabled = false;
		yield return new WaitForSeconds(1.5f);
		AudioController.Play("st08_tape_02");
		st08_radio[0].GetComponent<SpriteRenderer>().enabled = false;
		st08_radio[0].GetComponent<Collider>().enabled = true;
		// Swaps radio index 0 for 1 and then 2, the played-state view that ReGetTape later hides.
		st08_radio[0].SetActive(false);
		st08_radio[1].SetActive(true);
		yield return new WaitForSeconds(1.5f);
		st08_radio[1].SetActive(false);
		st08_radio[2].SetActive(true);
		AudioController.Play("st08_tape_03");
		yield return new WaitForSeconds(1.5f);
		AudioController.Play("st08_tape_04");
		if(!tape_b){
			StartCoroutine(RadioText());
		}else{
			StartCoroutine(RadioText2());
		}
		EventMode(false);
	}
	
	/**
	 * テープに記録されている声を再生する
	 */
	private IEnumerator RadioText(){
		// Every sprite except the last is shown 4 s with a 0.5 s gap, and the last stays 5 s. With
		// 4 sprites: 0.5 + 3 × 4.5 + 5.5 = 19.5 s before the radio can be tapped again. Needs at
		// least one sprite.
		yield return new WaitForSeconds(0.5f);
		for(int i = 0; i < st08_radiotexts.Length - 1; i++){
			st08_radiotext.sprite2D = st08_radiotexts[i];
			st08_radiotext.enabled = true;
			yield return new WaitForSeconds(4.0f);
			st08_radiotext.enabled = false;
			yield return new WaitForSeconds(0.5f);
		}
		st08_radiotext.sprite2D = st08_radiotexts[st08_radiotexts.Length - 1];
		st08_radiotext.enabled = true;
		yield return new WaitForSeconds(5.0f);
		st08_radiotext.enabled = false;
		yield return new WaitForSeconds(0.5f);
		// Enables the radio collider that ReGetTape disables, so the tape can be taken back.
		st08_radio[3].GetComponent<Collider>().enabled = true;
		AudioController.Play("st08_tape_04");
	}
	
	/**
	 * テープを再び入手する
	 */
	public void ReGetTape(){
		// Puts the radio back in its idle index 0 state and returns the tape on whichever side
		// tape_b records.
		st08_radio[2].SetActive(false);
		st08_radio[3].GetComponent<Collider>().enabled = false;
		st08_radio[0].GetComponent<Collider>().enabled = true;
		st08_radio[0].SetActive(true);
		st08_up_tape.GetComponent<Collider>().enabled = true;
		if(!tape_b){
			ItemGet("item_tape_01", true);
			UpscreenClose();
			UpscreenShow("item_tape_01", "upscreen");
		}else{
			ItemGet("item_tape_02", true);
			UpscreenClose();
			UpscreenShow("item_tape_02", "upscreen");
		}
		TextShow("Item", 0);
	}
	
	/**
	 * テープをひっくり返す
	 */
	public void GetTape02(){
		// Flipping swaps item_tape_01 for item_tape_02. tape_b stays true from here on, since
		// nothing in this class clears it.
		ItemUse("item_tape_01");
		ItemGet("item_tape_02", true);
		UpscreenClose();
		UpscreenShow("item_tape_02", "upscreen");
		TextShow("Item", 2);
		tape_b = true;
	}
	
	/**
	 * B面の文章を再生する
	 */
	private IEnumerator RadioText2(){
		// The last two sprites are alternative endings. The loop shows the others, then after a 5
		// s blank it shows the last sprite if up_radio is set at that moment, or the second to
		// last otherwise. With 5 sprites, indices 0 to 2 loop and 4 or 3 closes. Needs at least
		// two sprites.
		for(int i = 0; i < st08_radiotexts2.Length - 2; i++){
			st08_radiotext.sprite2D = st08_radiotexts2[i];
			st08_radiotext.enabled = true;
			yield return new WaitForSeconds(4.0f);
			st08_radiotext.enabled = false;
			yield return new WaitForSeconds(0.5f);
		}
		yield return new WaitForSeconds(5.0f);
		if(up_radio){
			st08_radiotext.sprite2D = st08_radiotexts2[st08_radiotexts2.Length - 1];
		}else{
			st08_radiotext.sprite2D = st08_radiotexts2[st08_radiotexts2.Length - 2];
		}
		st08_radiotext.enabled = true;
		yield return new WaitForSeconds(3.0f);
		st08_radiotext.enabled = false;
		st08_radio[3].GetComponent<Collider>().enabled = true;
		AudioController.Play("st08_tape_04");
	}
	
	/**
	 *	手紙を開く
	 */
	public void OpenLetters(int num){
		// num is 0 to 3, from the St08_Up_Letter cases. The up letter's collider is disabled, so
		// this letter cannot be opened again from here.
		st08_letter[num].SetActive(true);
		st08_up_letter[num].GetComponent<SpriteRenderer>().enabled = true;
		st08_up_letter[num].GetComponent<Collider>().enabled = false;
	}
	
	/**
	 * 電池を入手する
	 */
	public void GetBattery(){
		// Shows the battery sprite and disables its collider so it is taken once. It then shows
		// the box image and the battery item on the upscreen.
		st08_battery.GetComponent<SpriteRenderer>().enabled = true;
		st08_battery.GetComponent<Collider>().enabled = false;
		ItemGet("item_battery_01", true);
		UpscreenClose();
		UpscreenShow("item_box_02", "upscreen");
		UpscreenShow("item_battery_01", "upscreen");
		TextShow("Item", 4);
	}
	
	/**
	 * 鍵を入手する
	 */
	public void GetKey01(){
		st08_key_01.GetComponent<Collider>().enabled = false;
		st08_key_01.GetComponent<SpriteRenderer>().enabled = true;
		ItemGet("item_key_04", true);
		UpscreenClose();
		UpscreenShow("item_box_02", "upscreen");
		UpscreenShow("item_key_04", "upscreen");
		TextShow("Item", 6);
	}
	
	/**
	 * 電池のトリガーを動かす
	 */
	public void UseBattery(){
		if(item.item_state.Contains("item_battery_01")){
			ItemUse("item_battery_01");
			TextClose();
			StartCoroutine(StartLight());
		}else{
			// Without the battery the tap only shows Stage text 4.
			TextShow("Stage", 4);
		}
	}
	
	/**
	 * ライトを点灯させる
	 */
	private IEnumerator StartLight(){
		EventMode(true);
		AudioController.Play("comm_switch");
		st08_set_battery.GetComponent<Collider>().enabled = false;
		st08_set_battery.GetComponent<SpriteRenderer>().enabled = true;
		yield return new WaitForSeconds(1.0f);
		// After the 1 s switch delay, turns on both steam objects and the mist light and disables
		// the first mist collider on the up screen.
		st08_steam[0].SetActive(true);
		st08_steam[1].SetActive(true);
		Sc07_Mist_Front(true, false);
		up_screen.sc07_mist[0].GetComponent<Collider>().enabled = false;
		st08_mist_light.SetActive(true);
		EventMode(false);
	}
	
	/**
	 * 鍵を使用する
	 */
	public void UseKey01(){
		if(item.item_state.Contains("item_key_04")){
			ItemUse("item_key_04");
			TextClose();
			StartCoroutine(OpenShelf());
		}else{
			// Without the key the tap only shows Stage text 6.
			TextShow("Stage", 6);
		}
	}
	
	/**
	 * 鍵を開く
	 */
	private IEnumerator OpenShelf(){
		EventMode(true);
		AudioController.Play("comm_key");
		st08_shelf_key.GetComponent<Collider>().enabled = false;
		st08_shelf_key.GetComponent<SpriteRenderer>().enabled = true;
		yield return new WaitForSeconds(1.0f);
		// After 1 s the key lock is removed and replaced by the closed safe and its dummy.
		// OpenSafe later makes the safe tappable.
		st08_shelf_key.SetActive(false);
		st08_safe_open.SetActive(true);
		st08_safe_open_dummy.SetActive(true);
		EventMode(false);
	}
	
	/**
	 *	ダイヤル錠を開ける
	 */
	public void ClearInput(){
		// Returns at once, while OpenSafe runs the 1 s clear delay as a coroutine.
		StartCoroutine(OpenSafe());
	}
	private IEnumerator OpenSafe(){
		EventMode(true);
		AudioController.Play("comm_clear");
		yield return new WaitForSeconds(1.0f);
		UpscreenClose();
		UpscreenShow("Sc00_Shelf", "upscreen");
		// Makes the safe tappable and hides the dial input.
		st08_safe_open.GetComponent<Collider>().enabled = true;
		st08_input_obj.SetActive(false);
		EventMode(false);
		TextShow("Common", 24);
	}
	
	/**
	 *	金庫の扉開ける閉める
	 */
	public void St08_Safe_Open(bool open, bool sound = true){
		// sound false, as used by BackBtnAction, switches the state without any sound. Otherwise
		// open picks the open or the close sound.
		if(sound && open){
			AudioController.Play("comm_open_02");
		}else if(sound && !open){
			AudioController.Play("comm_close_02");
		}
		// The open shelf and the closed safe are always in opposite states.
		st08_shelf_open.SetActive(open);
		st08_safe_open.SetActive(!open);
	}
	
	/**
	 *	手紙を手に入れる
	 */
	public void GetLetter(){
		// Disables the shelf collider so the letter is taken only once.
		sc00_shelf.GetComponent<Collider>().enabled = false;
		ItemGet("item_letter_01", true);
		UpscreenClose();
		UpscreenShow("item_letter_01", "upscreen");
		TextShow("Item", 8);
	}
	
	/**
	 *	手紙を読む
	 */
	public void ReadLetter(){
		AudioController.Play("st08_letter_02");
		ItemUse("item_letter_01");
		ItemGet("item_letter_02", false);
		ui.tool.top.obj.SetActive(false);
		UpscreenClose();
		UpscreenShow("St08_LastLetter", "item");
		TextShow("Letter", 0);
		// Makes the next back press restore the top tool panel hidden above.
		last_letter = 1;
	}
	
	/**
	 * 手紙からカギを手に入れる
	 */
	public void GetKeyRibbon(){
		// Opening the letter turns item_letter_02 into three items at once, all without the get
		// display. The item_get sound is played here instead.
		ItemUse("item_letter_02");
		ItemGet("item_letter_03", false);
		ItemGet("item_key_05", false);
		ItemGet("item_ribbon_01", false);
		UpscreenClose();
		UpscreenShow("St08_KeyRibbon", "item");
		AudioController.Play("item_get");
		TextShow("Item", 10);
		last_letter = 1;
		// Locks all up letters, so none of the four can be opened after this.
		for(int i = 0; i < st08_up_letter.Length; i++){
			st08_up_letter[i].GetComponent<Collider>().enabled = false;
		}
		// Shows the second letters object. CollectLetter later locks it and switches on its sprite
		// once the letter is assembled.
		st08_letters[1].SetActive(true);
	}
	
	/**
	 * 文章を組み立てる
	 */
	public void CollectLetter(){
		// Two uses in order. item_letter_03 first lays out both table letters, then item_ribbon_01
		// ties them into st08_letters[0], which UseKey02 requires. Using the ribbon before the
		// letters gives Stage text 12, and any other case gives Stage text 10.
		if(item.item_state.Contains("item_letter_03")){
			ItemUse("item_letter_03");
			TextClose();
			st08_tableletter[0].SetActive(true);
			st08_tableletter[1].SetActive(true);
		}else if(st08_tableletter[0].activeSelf && item.item_state.Contains("item_ribbon_01")){
			AudioController.Play("st08_letter_01");
			ItemUse("item_ribbon_01");
			TextClose();
			st08_tableletter[0].SetActive(false);
			st08_tableletter[1].SetActive(false);
			st08_letters[0].SetActive(true);
			st08_letters[1].GetComponent<Collider>().enabled = false;
			st08_letters[1].GetComponent<SpriteRenderer>().enabled = true;
		}else if(!st08_tableletter[0].activeSelf && item.item_state.Contains("item_ribbon_01")){
			TextShow("Stage", 12);
		}else{
			TextShow("Stage", 10);
		}
	}
	
	/**
	 * 鍵が使えるかどうか
	 */
	public void UseKey02(){
		// The ending starts only when the key is held and the assembled letter is shown. Holding
		// the key without it gives Stage text 10, and lacking the key gives Stage text 14.
		if(item.item_state.Contains("item_key_05") && st08_letters[0].activeSelf){
			ItemUse("item_key_05");
			StartCoroutine(GoEnging());			
		}else if(item.item_state.Contains("item_key_05") && st08_tableletter[0].activeSelf){
			UpscreenShow("TextUp", "upscreen");
			TextShow("Stage", 10);
		}else if(item.item_state.Contains("item_key_05") && !st08_letters[0].activeSelf){
			UpscreenShow("TextUp", "upscreen");
			TextShow("Stage", 10);
		}else{
			UpscreenShow("TextUp", "upscreen");
			TextShow("Stage", 14);
		}
	}
	
	/**
	 * ゲームクリア
	 */
	public IEnumerator GoEnging(){
		// Takes about 9 s in total. Both tool panels and the audio fade out over 1 s, then the
		// stage is saved and the door appears. After 2 s the door tween plays, after 3 s more the
		// white fade starts, and after another 3 s the bottom panel fades back in with the clear
		// text.
		ImageFade top_fade = ui.tool.top.obj.GetComponent<ImageFade>();
		ImageFade bottom_fade = ui.tool.bottom.obj.GetComponent<ImageFade>();
		UpscreenClose();
		ScreenActive(false);
		// The top banner is left alone only when the saved use_terminal string equals
		// "ios_tablet". The two bottom banners are always hidden.
		if(PlayerPrefs.GetString("use_terminal", string.Empty) != "ios_tablet"){
			AdManager.Instance.BannerHide("上段バナー");
		}
		AdManager.Instance.BannerHide("下段バナー");
		AdManager.Instance.BannerHide("下段バナーUP");
		StartCoroutine(top_fade.FadeReverse(1.0f));
		StartCoroutine(bottom_fade.FadeReverse(1.0f));
		AudioController.StopMusic(1.0f);
		AudioController.Stop("bgs_wind", 1.0f);
		yield return new WaitForSeconds(1.0f);
		// The server send runs on its own coroutine, while StageSave is called directly.
		StartCoroutine(clear.ServerSend());
		clear.StageSave();
		AudioController.Play("st08_door");
		st08_doors[0].SetActive(true);
		yield return new WaitForSeconds(2.0f);
		st08_doors[1].GetComponent<TweenAlpha>().PlayForward();
		yield return new WaitForSeconds(3.0f);
		fade_white.SetActive(true);
		yield return new WaitForSeconds(3.0f);
		// The bottom buttons stay locked while the bottom panel's fade starts.
		btn.bottom_limiter = true;
		ui.tool.bottom.obj.SetActive(true);
		StartCoroutine(ui.tool.bottom.obj.GetComponent<ImageFade>().FadeStart(0.01f));
		yield return new WaitForSeconds(0.01f);
		ads_limiter = true;
		btn.bottom_limiter = false;
		UpscreenShow("TextUp", "upscreen");
		TextShow("Stage", 20);
		// Arms BackBtnAction to start the result ending on the next back press.
		clear_flg = true;
	}
}
