/*
 * Each ChangeLight call steps to the next color in light_color, wrapping to index 0 after the
 * last, and replays the sprite's TweenAlpha from its start.
 */
using UnityEngine;

public class St08_MistLight : MonoBehaviour {
	public SpriteRenderer light_sprt;
	public Color [] light_color;
	private int change_cnt;
	
	/**
	 * 光の色を切り替える
	 */
	public void ChangeLight(){
		TweenAlpha tweena = light_sprt.GetComponent<TweenAlpha>();
		if(change_cnt >= light_color.Length - 1){
			change_cnt = 0;
		}else{
			change_cnt++;
		}
		light_sprt.color = light_color[change_cnt];
		tweena.ResetToBeginning();
		tweena.PlayForward();
	}
}
