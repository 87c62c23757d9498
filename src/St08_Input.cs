/*
 * A combination lock made of input_objs dials: each tap steps one dial's value, updates its look
 * according to Mode, and can optionally check the answer. The check joins the dial values into a
 * digit string and invokes the clear UnityEvent when it equals answer_text.
 */
using UnityEngine;

public class St08_Input : MonoBehaviour {
	public enum Mode {
		Sprite,
		Color,
		Position,
		Rotation,
		TweenPosition,
		TweenRotation
	}
	[SerializeField]
	private Mode mode;

	[SerializeField]
	private GameObject [] input_objs = null;
	[SerializeField]
	private SpriteController [] change_sprt = null;
	[SerializeField]
	private Vector3 [] change_transform = null;
	[SerializeField]
	private Color [] change_color = null;
	public string answer_text;
	public int input_max;

	/// <summary>
	/// One value per dial, each from 0 to input_max - 1. It is created in Start with the dial
	/// count.
	/// </summary>
	public int [] input_num {get; set;}
	public bool autocheck = false;
	[SerializeField]
	private UnityEngine.Events.UnityEvent clear;

	void Start () {
		input_num = new int [input_objs.Length];
	}

	public void ToggleInput (int num) {
		AudioController.Play("comm_dial");
		// num 100 and 101 are button codes. Any other value is a dial index into input_num and
		// input_objs.
		if(num == 100){ // 入力チェック
			ToggleCheck();
		}else if(num == 101){ // リセット
			TenkeyReset();
		}else{ // 1桁ずつの入力
			// Steps the value and wraps around. With input_max 10, 9 goes to 0.
			if(input_num[num] == input_max - 1){
				input_num[num] = 0;
			}else{
				input_num[num]++;
			}
			ToggleElement(num);
			if (autocheck) ToggleCheck();
		}
	}

	private void ToggleElement (int num) { // 選択された部品の切り替え
		// The new value indexes change_color or change_transform, so in the modes that use them
		// those arrays need at least input_max entries.
		switch (mode) {
			case Mode.Sprite:
			SpriteController change_sprt = input_objs[num].GetComponent<SpriteController>();
			change_sprt.ChangeNum(input_num[num]);
			break;
			
			case Mode.Color:
			SpriteRenderer change_color = input_objs[num].GetComponent<SpriteRenderer>();
			change_color.color = this.change_color[input_num[num]];
			break;
			
			case Mode.Position:
			Transform pos = input_objs[num].transform;
			pos.localPosition = change_transform[input_num[num]];
			break;
			
			case Mode.Rotation:
			Transform rot = input_objs[num].transform;
			rot.localEulerAngles = change_transform[input_num[num]];
			break;
			
			case Mode.TweenPosition:
			Transform tween_pos = input_objs[num].transform;
			tween_pos.localPosition = change_transform[input_num[num]];
			break;
			
			case Mode.TweenRotation:
			if(input_objs[num].GetComponent<TweenRotation>() == null){
				Debug.Log("TweenRotation Not Found");
			}else{
				TweenRotation tween_rot = input_objs[num].GetComponent<TweenRotation>();
				// When the previous target has an axis at -180, the start becomes that target
				// negated, which is the same angle written as +180. Otherwise the start is the
				// previous target unchanged.
				if(tween_rot.to.x == -180 || tween_rot.to.y == -180 || tween_rot.to.z == -180){
					float from_x = tween_rot.to.x * -1;
					float from_y = tween_rot.to.y * -1;
					float from_z = tween_rot.to.z * -1;
					tween_rot.from = new Vector3(from_x, from_y, from_z);
				}else{
					tween_rot.from = tween_rot.to;
				}
				tween_rot.to = change_transform[input_num[num]];
				tween_rot.ResetToBeginning();
				tween_rot.PlayForward();
			}
			break;
		}
	}

	public void TenkeyReset () {
		// All values go to 0 and every dial gets the entry at index 0. In TweenRotation mode
		// input_num is already zeroed, so from and to both become change_transform[0] without
		// playing.
		for(int i = 0; i < input_num.Length; i++){
			input_num[i] = 0;
		}
		for(int i = 0; i < input_objs.Length; i++){
			switch (mode) {
				case Mode.Sprite:
				input_objs[i].GetComponent<SpriteController>().ChangeNum(0);
				break;
				
				case Mode.Color:
				input_objs[i].GetComponent<SpriteRenderer>().color = change_color[0];
				break;
				
				case Mode.Position:
				case Mode.TweenPosition:
				input_objs[i].transform.localPosition = change_transform[0];
				break;
				
				case Mode.Rotation:
				input_objs[i].transform.localEulerAngles = change_transform[0];
				break;
				
				case Mode.TweenRotation:
				TweenRotation tween_rot = input_objs[i].GetComponent<TweenRotation>();
				tween_rot.from = change_transform[input_num[i]];
				tween_rot.to = change_transform[input_num[i]];
				tween_rot.ResetToBeginning();
				break;
			}
		}
	}
	public void ToggleCheck () {
		// Values are joined without separators, so {1, 0, 4} gives "104".
		string input_text = string.Empty;
		for(int i = 0; i < input_objs.Length; i++){
			input_text += input_num[i];
		}
		if(input_text == answer_text){
			clear.Invoke();
		}
	}
}
