/*
 * Tests single stage parts (the dial input, the letter and the mist light) built by hand on fresh
 * GameObjects. Each test calls their public methods and advances the engine host in fixed 0.02 s
 * frames through Run, reading the visible state after each step. Host.Clear empties the shared
 * static scene before each build, so objects from earlier tests cannot leak in. The three static
 * arrays are the per-value rotations, colours and sprites that a digit or light is expected to
 * show.
 */
using UnityEngine;
using UnityEngine.Events;
using Xunit;

// The engine stand-in keeps one scene in static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PartsTests {
	/// <summary>
	/// Indexed by digit value; the rotation modes show these as Euler angles, and the position
	/// modes place the digit at them (the reset check below compares localPosition with entry 0).
	/// </summary>
	static readonly Vector3 [] transforms = { new Vector3(0, 0, 0), new Vector3(0, 0, -90), new Vector3(0, 0, -180) };
	static readonly Color [] colors = { new Color(1, 0, 0), new Color(0, 1, 0), new Color(0, 0, 1) };
	static readonly Sprite [] sprites = { new Sprite { name = "0" }, new Sprite { name = "1" }, new Sprite { name = "2" } };

	/// <summary>
	/// Steps while t &lt; seconds, so Run(0.02f) gives one frame and Run(0.2f) about ten, the exact
	/// count depending on float rounding of the running sum.
	/// </summary>
	internal static void Run (float seconds) {
		for(float t = 0f; t < seconds; t += 0.02f){
			Host.Frame(0.02f);
		}
	}

	/// <summary>
	/// Builds two digits, each with a renderer, a sprite controller and a 0.1 s rotation tween,
	/// then sets the component's fields through Play.Set by name. input_max of 3 lets each digit
	/// take 0, 1 and 2. One frame is run before returning, so tests act on a component that has
	/// already been through a frame.
	/// </summary>
	static St08_Input MakeInput (St08_Input.Mode mode, string answer, UnityAction on_clear, out GameObject [] digits) {
		Host.Clear();
		digits = new GameObject[2];
		for(int i = 0; i < digits.Length; i++){
			digits[i] = new GameObject("digit" + i);
			digits[i].AddComponent<SpriteRenderer>();
			digits[i].AddComponent<SpriteController>().sprites = sprites;
			digits[i].AddComponent<TweenRotation>().duration = 0.1f;
		}
		St08_Input input = new GameObject("input").AddComponent<St08_Input>();
		UnityEvent clear = new UnityEvent();
		clear.AddListener(on_clear);
		Play.Set(input, "mode", mode);
		Play.Set(input, "input_objs", digits);
		Play.Set(input, "change_transform", transforms);
		Play.Set(input, "change_color", colors);
		Play.Set(input, "clear", clear);
		input.input_max = 3;
		input.answer_text = answer;
		Run(0.02f);
		return input;
	}

	/// <summary>
	/// Reads the property the mode changes: sprite, colour, local position for both position modes,
	/// and Euler angles for every other mode.
	/// </summary>
	static object Shown (St08_Input.Mode mode, GameObject digit) {
		switch(mode){
			case St08_Input.Mode.Sprite: return digit.GetComponent<SpriteRenderer>().sprite;
			case St08_Input.Mode.Color: return digit.GetComponent<SpriteRenderer>().color;
			case St08_Input.Mode.Position:
			case St08_Input.Mode.TweenPosition: return digit.transform.localPosition;
			default: return digit.transform.localEulerAngles;
		}
	}

	[Fact]
	public void Input_digits_cycle_and_wrap_in_every_mode () {
		foreach(St08_Input.Mode mode in System.Enum.GetValues(typeof(St08_Input.Mode))){
			St08_Input input = MakeInput(mode, "99", () => { }, out GameObject [] digits);
			// Chosen by the mode's integer value: 0 selects sprites, 1 colours, and 2 to 5
			// transforms.
			System.Array expected = new System.Array [] { sprites, colors, transforms, transforms, transforms, transforms }[(int)mode];
			// Starting from 0, three toggles of digit 1 give 1, 2 and then wrap to 0 because
			// input_max is 3. Run(0.2f) lets the 0.1 s tween finish before the shown value is
			// read.
			foreach(int value in new [] { 1, 2, 0 }){
				input.ToggleInput(1);
				Run(0.2f);
				Assert.Equal(value, input.input_num[1]);
				Assert.Equal(expected.GetValue(value), Shown(mode, digits[1]));
			}
			// Digit 0 was never toggled, so it must still be 0.
			Assert.Equal(0, input.input_num[0]);
		}
	}

	[Fact]
	public void Input_checks_on_100_resets_on_101_and_autochecks () {
		int cleared = 0;
		St08_Input input = MakeInput(St08_Input.Mode.Sprite, "12", () => cleared++, out GameObject [] digits);
		// One toggle of digit 0 and two of digit 1 give 1 and 2, which spells the answer "12". The
		// clear event must fire only on the explicit 100 check.
		input.ToggleInput(0);
		input.ToggleInput(1);
		input.ToggleInput(1);
		Assert.Equal(0, cleared);
		input.ToggleInput(100);
		Assert.Equal(1, cleared);

		// 101 resets both digits to 0 and the sprite back to entry 0; checking "00" must not fire
		// clear again.
		input.ToggleInput(101);
		Assert.Equal(new [] { 0, 0 }, input.input_num);
		Assert.Same(sprites[0], digits[1].GetComponent<SpriteRenderer>().sprite);
		input.ToggleInput(100);
		Assert.Equal(1, cleared);

		// With autocheck set, the digits read "11" after two toggles with no clear; the third
		// toggle makes "12" and fires clear without any 100.
		input.autocheck = true;
		input.ToggleInput(0);
		input.ToggleInput(1);
		Assert.Equal(1, cleared);
		input.ToggleInput(1);
		Assert.Equal(2, cleared);

		// A TweenPosition digit moved to 1 must be returned to transforms[0] by the reset.
		St08_Input moved = MakeInput(St08_Input.Mode.TweenPosition, "99", () => { }, out GameObject [] moved_digits);
		moved.ToggleInput(1);
		moved.ToggleInput(101);
		Assert.Equal(transforms[0], moved_digits[1].transform.localPosition);
	}

	[Fact]
	public void Letter_shows_a_page_pages_on_and_hides () {
		Host.Clear();
		LetterEvent letter = new GameObject("letter").AddComponent<LetterEvent>();
		letter.letter_obj = new GameObject("letter_obj");
		letter.letter_base = new GameObject("letter_base").AddComponent<TweenAlpha>();
		letter.letter_label = new GameObject("letter_label").AddComponent<UILabel>();
		letter.letter_texts = new [] { "a", "b", "c" };
		letter.letter_obj.SetActive(false);
		letter.letter_label.gameObject.SetActive(false);

		// The object appears at once while the label stays hidden; after about 1.1 s the base
		// alpha has reached 1 and the label shows page 1, "b".
		letter.StartCoroutine(letter.LetterShow(1));
		Assert.True(letter.letter_obj.activeSelf);
		Assert.False(letter.letter_label.gameObject.activeSelf);
		Run(1.1f);
		Assert.Equal(1f, letter.letter_base.value);
		Assert.Equal("b", letter.letter_label.text);
		Assert.True(letter.letter_label.gameObject.activeSelf);

		letter.LetterText();
		Assert.Equal("c", letter.letter_label.text);
		// At the last page, LetterText leaves the text on "c".
		letter.LetterText();
		Assert.Equal("c", letter.letter_label.text);

		// The label hides at once; the object deactivates and the alpha falls to 0 only after the
		// fade.
		letter.StartCoroutine(letter.LetterHide());
		Assert.False(letter.letter_label.gameObject.activeSelf);
		Run(1.1f);
		Assert.False(letter.letter_obj.activeSelf);
		Assert.Equal(0f, letter.letter_base.value);
	}

	[Fact]
	public void Mist_light_colours_go_1_2_0_1 () {
		Host.Clear();
		St08_MistLight light = new GameObject("light").AddComponent<St08_MistLight>();
		light.light_sprt = new GameObject("mist").AddComponent<SpriteRenderer>();
		light.light_sprt.gameObject.AddComponent<TweenAlpha>();
		light.light_color = colors;
		// Each ChangeLight moves to the next colour, so four calls show 1, 2 and 0, and then 1
		// again.
		foreach(int index in new [] { 1, 2, 0, 1 }){
			light.ChangeLight();
			Assert.Equal(colors[index], light.light_sprt.color);
		}
	}
}
