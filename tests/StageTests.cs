/*
 * Plays whole scenes end to end. Each test creates a Play, loads a scene and feeds it text
 * commands ("next", "back", "tap <object>", "key <n>", "drag", "light", "read"), then checks the
 * stage manager's objects, its text key, items and limiters, and what was printed. Played captures
 * console output, so printed events such as ads, music, saves and sent reports can be asserted.
 * Passing a null scene continues the scene already loaded, which lets a test split a sequence and
 * assert between the parts. The intro08, safe08 and letter08 arrays are reused command runs for
 * Stage08.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The play of the Opening, Stage07 and Stage08, loaded and played as the example does.
/// </summary>
public class StageTests {
	/// <summary>
	/// Two nexts page through the two-page intro letter, and back releases the top limiter, as the
	/// Stage08 intro test shows.
	/// </summary>
	static readonly string [] intro08 = { "next", "next", "back" };
	/// <summary>
	/// Takes the key, opens the key shelf, dials with key 0 three times and key 2 twice, and ends
	/// with key 100, the check; the stage text then reads Common_24.
	/// </summary>
	static readonly string [] safe08 = { "tap St08_Key", "tap St08_Shelf_key", "key 0", "key 0", "key 0", "key 2", "key 2", "key 100" };
	/// <summary>
	/// Reads the letter, opens its close-up and pages on, then picks up the further letter pages;
	/// afterwards the text is Stage_18 and the ribbon is in the items.
	/// </summary>
	static readonly string [] letter08 = { "tap St08_Letter", "tap Up_Letter_01", "next", "next", "next", "next", "back",
		"tap St08_Up_Letter_01", "tap Up_Letter_02", "tap Up_Letter_03", "next", "next", "next", "next" };

	// Plays the commands (after loading scene, unless it is null) and returns what was printed.
	static string Played (Play play, string scene, params string [] commands) {
		// The previous writer is restored in finally, so a command that throws still leaves
		// console output going where it went before.
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try {
			if(scene != null) play.Load(scene);
			foreach(string command in commands){
				play.Do(command);
			}
		} finally {
			Console.SetOut(console);
		}
		return output.ToString();
	}

	/// <summary>
	/// Flattens the command runs in order, so a shared prefix such as intro08 plays before the
	/// test's own commands.
	/// </summary>
	static string [] Join (params string [][] parts) {
		return parts.SelectMany(part => part).ToArray();
	}

	[Fact]
	public void Opening_starts_with_ads_music_toolbar_and_text () {
		Play play = new Play();
		string output = Played(play, "Opening");
		Assert.Contains("ad banner shown", output);
		Assert.Contains("music: bgm_op", output);
		Assert.True(play.manager.ui.tool.bottom.obj.activeSelf);
		Assert.Equal("Opening_0", play.manager.ui.text.text_gimmic);
	}

	[Fact]
	public void Opening_back_brings_the_characters_then_leaves_for_Stage01_once () {
		Play play = new Play();
		Played(play, "Opening", "back");
		Opening opening = (Opening)play.manager;
		Assert.True(opening.opening_hero.activeSelf && opening.opening_bba.activeSelf);
		Assert.Equal("Opening_4", opening.ui.text.text_gimmic);

		// The back key goes through the host flag for one frame rather than through a Play
		// command; after that frame the bottom toolbar is hidden while the scene changes.
		Host.back = true;
		Host.Frame(0.02f);
		Assert.False(opening.ui.tool.bottom.obj.activeSelf);
		// A further back while the scene changes does nothing.
		string output = Played(play, null, "back");
		Assert.DoesNotContain("music stops", output);
		Assert.Equal("Stage01", Host.loaded_scene);
		Assert.True(play.ended);
	}

	[Fact]
	public void Stage07_intro_letter_closes_on_next_or_back_and_back_unlocks () {
		Play play = new Play();
		Played(play, "Stage07");
		Manager07 stage = (Manager07)play.manager;
		Assert.True(stage.st02_ev_letter.letter_obj.activeSelf);
		Assert.Equal(stage.st02_ev_letter.letter_texts[0], stage.st02_ev_letter.letter_label.text);

		// Next closes the letter, but the top limiter stays on until a back.
		Played(play, null, "next");
		Assert.False(stage.st02_ev_letter.letter_obj.activeSelf);
		Assert.Equal("Intro_0", stage.ui.text.text_gimmic);
		Assert.True(stage.btn.top_limiter);
		Played(play, null, "back");
		Assert.False(stage.btn.top_limiter);

		// Loading again and pressing back skips straight past the letter to the same unlocked
		// state.
		Played(play, "Stage07", "back");
		Assert.False(play.manager.btn.top_limiter);
		Assert.Equal("Intro_0", play.manager.ui.text.text_gimmic);
	}

	[Fact]
	public void Stage07_leaflet_key_and_basket () {
		Play play = new Play();
		Played(play, "Stage07", "back", "tap St07_Leaflet", "tap St07_Key");
		Manager07 stage = (Manager07)play.manager;
		Assert.True(stage.st07_key.activeSelf);
		Played(play, null, "back");
		Assert.Equal("Stage_12", stage.ui.text.text_gimmic);
		Played(play, null, "back", "tap Up_Leaflet_01");
		Assert.True(stage.st07_up_leaflet[1].activeSelf);
		Played(play, null, "back");
		Assert.True(stage.st07_up_leaflet[0].activeSelf);
		Assert.False(stage.st07_up_leaflet[1].activeSelf);
		// Without the key the basket gives only the Stage_0 text; once the key is taken, the items
		// are the driver, the leaflet and the key in that order.
		Played(play, null, "tap St07_Basket_LockOpen");
		Assert.Equal("Stage_0", stage.ui.text.text_gimmic);

		Played(play, null, "tap St07_Key");
		Assert.Equal(new [] { "item_driver_01", "item_leaflet_02", "item_key_03" }, stage.item.item_state);
		// The basket takes the key out of the items and shows the plate; tapping the plate hides
		// it and shows the open front.
		Played(play, null, "tap St07_Basket_LockOpen");
		Assert.True(stage.st07_plate.activeSelf);
		Assert.DoesNotContain("item_key_03", stage.item.item_state);
		Played(play, null, "tap St07_Plate");
		Assert.False(stage.st07_plate.activeSelf);
		Assert.True(stage.st07_front_open.activeSelf);
	}

	[Fact]
	public void Stage07_bottle_drains_the_water_only_when_open () {
		Play play = new Play();
		Played(play, "Stage07", "back", "tap St07_Bottle", "tap St07_RemoveWater");
		Manager07 stage = (Manager07)play.manager;
		Assert.True(stage.st07_remove_water.activeSelf);
		// Before the bottle top is opened, tapping the water leaves it in place; after it is
		// opened, the water is removed and the bottle item changes to item_botole_03.
		Played(play, null, "tap Up_Botole_Top_01", "tap St07_RemoveWater");
		Assert.False(stage.st07_remove_water.activeSelf);
		Assert.Contains("item_botole_03", stage.item.item_state);
	}

	[Fact]
	public void Stage07_screw_is_set_then_fixed_with_the_driver () {
		Play play = new Play();
		Played(play, "Stage07", "back", "tap St07_Up_Closet_Handle");
		Manager07 stage = (Manager07)play.manager;
		Assert.Equal("Stage_4", stage.ui.text.text_gimmic);
		// The first handle tap only sets the screw; the second uses the driver, which removes the
		// screw, shows handle 1 and takes the driver out of the items.
		Played(play, null, "tap St07_Screw", "tap St07_Up_Closet_Handle");
		Assert.True(stage.st07_handle_screw.activeSelf);
		Played(play, null, "tap St07_Up_Closet_Handle");
		Assert.False(stage.st07_handle_screw.activeSelf);
		Assert.True(stage.st07_handle[1].activeSelf);
		Assert.DoesNotContain("item_driver_01", stage.item.item_state);
	}

	[Fact]
	public void Stage07_stepladder_from_either_spot_reaches_the_box () {
		// Both placement spots must lead to the same result, so each run starts with a new Play.
		foreach(string spot in new [] { "tap St07_Set_Stepladder", "tap St07_Set_Sub" }){
			Play play = new Play();
			Played(play, "Stage07", "back", "tap St07_Box");
			Assert.Equal("Stage_8", play.manager.ui.text.text_gimmic);
			// Before the stepladder is taken, tapping the spot gives the Common_14 text.
			Played(play, null, "tap St07_Set_Sub");
			Assert.Equal("Common_14", play.manager.ui.text.text_gimmic);
			Played(play, null, "tap St07_Stepladder", "tap Up_Stepladder_01", spot, "tap St07_Box");
			Assert.False(((Manager07)play.manager).st07_set_stepladder_sub.activeSelf);
			Assert.Contains("item_box_02", play.manager.item.item_state);
		}
	}

	[Fact]
	public void Stage07_right_code_opens_the_box () {
		Play play = new Play();
		// Five digits leave the input panel open; the sixth completes the code, which must equal
		// Play.answer07 when the digits are joined.
		Played(play, "Stage07", "back", "key 0", "key 0", "key 1", "key 2", "key 2");
		Manager07 stage = (Manager07)play.manager;
		Assert.True(stage.st07_input_obj.activeSelf);
		Played(play, null, "key 2");
		Assert.Equal(Play.answer07, string.Concat(stage.st07_input.input_num));
		Assert.Equal("Common_24", stage.ui.text.text_gimmic);
		Assert.False(stage.st07_input_obj.activeSelf);
		// The opened box's collider is enabled so it can be tapped, which swaps box object 0 for
		// object 1.
		Assert.True(stage.st07_box_open[1].GetComponent<Collider>().enabled);
		Played(play, null, "tap Up_Box_02_Open");
		Assert.True(stage.st07_box_open[1].activeSelf);
		Assert.False(stage.st07_box_open[0].activeSelf);
	}

	[Fact]
	public void Stage07_clear_letter_then_back_clears_the_stage () {
		Play play = new Play();
		Played(play, "Stage07", "back", "tap St07_Letter", "next");
		LetterEvent letter = ((Manager07)play.manager).st02_ev_letter;
		Assert.Equal(letter.letter_texts[2], letter.letter_label.text);
		// The second next on page 2 gives Clear_0, and back then saves the stage, sends the clear
		// report and replaces the manager with Stage08's.
		Played(play, null, "next");
		Assert.Equal("Clear_0", play.manager.ui.text.text_gimmic);
		string output = Played(play, null, "back");
		Assert.Contains("saved: clear_stage = 7", output);
		Assert.Contains("sent: http://localhost:8080/clear stage=7", output);
		Assert.Equal("Stage08", play.scene);
		Assert.IsType<Manager08>(play.manager);
	}

	[Fact]
	public void Stage08_intro_letter_has_two_pages_and_back_unlocks () {
		Play play = new Play();
		Played(play, "Stage08", "next");
		Manager08 stage = (Manager08)play.manager;
		Assert.Equal(stage.st02_ev_letter.letter_texts[1], stage.st02_ev_letter.letter_label.text);
		Played(play, null, "next");
		Assert.False(stage.st02_ev_letter.letter_obj.activeSelf);
		Assert.Equal("Intro_0", stage.ui.text.text_gimmic);
		Assert.True(stage.btn.top_limiter);
		Played(play, null, "back");
		Assert.False(stage.btn.top_limiter);
	}

	[Fact]
	public void Stage08_box_tape_and_radio_sides () {
		Play play = new Play();
		// The drag moves the box back out of view; tapping the box before the tape is cut gives
		// Stage_2, and tapping it after opens box 2.
		Played(play, "Stage08", Join(intro08, new [] { "tap Up_Box_02_Close", "tap St08_Tape", "drag St08_Boxback 4" }));
		Manager08 stage = (Manager08)play.manager;
		Assert.False(stage.st08_boxback.activeSelf);
		Assert.Equal("Stage_2", stage.ui.text.text_gimmic);
		Played(play, null, "tap Up_Box_02_Close");
		Assert.True(stage.st08_box_open[2].activeSelf);

		// The radio's subtitle set depends on whether the tape is in and whether its close-up is
		// open; closing the close-up with back gives the other line.
		string side_a = Played(play, null, "tap St08_Radio_01");
		Assert.Contains("subtitle: St08_Radiotexts_04", side_a);
		Played(play, null, "tap Sc06_Up_Radio", "tap Up_Tape_01", "tap Sc06_Radio");
		Assert.Contains("item_tape_02", stage.item.item_state);
		string close_up = Played(play, null, "tap St08_Radio_01");
		Assert.Contains("subtitle: St08_Radiotexts2_04", close_up);
		string no_close_up = Played(play, null, "tap Sc06_Up_Radio", "back", "tap St08_Radio_01");
		Assert.Contains("subtitle: St08_Radiotexts2_03", no_close_up);
	}

	[Fact]
	public void Stage08_battery_lights_the_mist () {
		Play play = new Play();
		Played(play, "Stage08", Join(intro08, new [] { "tap Sc07_Mist_Battery" }));
		Manager08 stage = (Manager08)play.manager;
		Assert.Equal("Stage_4", stage.ui.text.text_gimmic);
		// Tapping without the battery gives Stage_4; with it, the steam, the mist light and the
		// close-up mist turn on, and "light" moves to colour 1.
		Played(play, null, "tap St08_Battery", "tap Sc07_Mist_Battery");
		Assert.True(stage.st08_steam[0].activeSelf && stage.st08_mist_light.activeSelf);
		Assert.True(stage.up_screen.sc07_mist[0].activeSelf);
		Played(play, null, "light");
		Assert.Equal(play.light.light_color[1], stage.st08_mist_light.GetComponent<SpriteRenderer>().color);
	}

	[Fact]
	public void Stage08_key_shelf_and_dial_open_the_safe () {
		Play play = new Play();
		Played(play, "Stage08", Join(intro08, new [] { "tap St08_Shelf_key" }));
		Manager08 stage = (Manager08)play.manager;
		Assert.Equal("Stage_6", stage.ui.text.text_gimmic);
		Played(play, null, safe08);
		Assert.Equal("Common_24", stage.ui.text.text_gimmic);
		Assert.False(stage.st08_input_obj.activeSelf);
		Played(play, null, "tap St08_Open_Safe");
		Assert.True(stage.st08_shelf_open.activeSelf);
		Played(play, null, "tap St08_Open_Shelf");
		Assert.False(stage.st08_shelf_open.activeSelf);
		Assert.True(stage.st08_safe_open.activeSelf);
	}

	[Fact]
	public void Stage08_letter_is_read_opened_and_tied () {
		Play play = new Play();
		Played(play, "Stage08", Join(intro08, letter08));
		Manager08 stage = (Manager08)play.manager;
		Assert.Equal("Stage_18", stage.ui.text.text_gimmic);
		Assert.Contains("item_ribbon_01", stage.item.item_state);
		Assert.True(stage.st08_letter[0].activeSelf);
		// The first tap lays the letter on the table, and the second ties it with the ribbon,
		// which consumes the ribbon; "read" then hides the top toolbar until back.
		Played(play, null, "tap St08_Up_Letter_05");
		Assert.True(stage.st08_tableletter[0].activeSelf);
		Played(play, null, "tap St08_Up_Letter_05");
		Assert.True(stage.st08_letters[0].activeSelf);
		Assert.DoesNotContain("item_ribbon_01", stage.item.item_state);
		Played(play, null, "read");
		Assert.Equal("Letter_0", stage.ui.text.text_gimmic);
		Assert.False(stage.ui.tool.top.obj.activeSelf);
		Played(play, null, "back");
		Assert.True(stage.ui.tool.top.obj.activeSelf);
	}

	[Fact]
	public void Stage08_door_opens_only_with_the_letter_tied_then_the_ending_plays () {
		Play play = new Play();
		Played(play, "Stage08", Join(intro08, new [] { "tap St08_Door_02" }));
		Manager08 stage = (Manager08)play.manager;
		Assert.Equal("Stage_14", stage.ui.text.text_gimmic);
		// After the letter run but before tying, the door gives Stage_10; once the letter is tied,
		// it opens, saving, hiding the ad and sending the report, and back then plays the movie
		// and shows the result frame.
		Played(play, null, Join(letter08, new [] { "tap St08_Door_02" }));
		Assert.Equal("Stage_10", stage.ui.text.text_gimmic);
		string output = Played(play, null, "tap St08_Up_Letter_05", "tap St08_Up_Letter_05", "tap St08_Door_02");
		Assert.Equal("Stage_20", stage.ui.text.text_gimmic);
		Assert.True(stage.st08_doors[0].activeSelf);
		Assert.Contains("saved: clear_stage = 8", output);
		Assert.Contains("ad banner hidden", output);
		Assert.Contains("sent: http://localhost:8080/clear stage=8", output);
		output = Played(play, null, "back");
		Assert.Contains("movie plays", output);
		Assert.True(stage.result_manager.result_frame.activeSelf);
	}

	[Fact]
	public void Touches_reach_the_stage_only_when_unblocked_on_an_active_object_with_its_collider_on () {
		Play play = new Play();
		Played(play, "Stage07", "back");
		GameManager stage = play.manager;
		GameObject bottle = ((Manager07)stage).st07_bottle;
		// The blocker, the top limiter, a disabled collider and an inactive object are each tried
		// in turn, but the item is checked only once after all four, so any one of them letting
		// the tap through fails the test.
		stage.screen.blocker.SetActive(true);
		Played(play, null, "tap St07_Bottle");
		stage.screen.blocker.SetActive(false);
		stage.btn.top_limiter = true;
		Played(play, null, "tap St07_Bottle");
		stage.btn.top_limiter = false;
		bottle.GetComponent<Collider>().enabled = false;
		Played(play, null, "tap St07_Bottle");
		bottle.GetComponent<Collider>().enabled = true;
		bottle.SetActive(false);
		Played(play, null, "tap St07_Bottle");
		Assert.DoesNotContain("item_botole_01", stage.item.item_state);
		bottle.SetActive(true);
		Played(play, null, "tap St07_Bottle");
		Assert.Contains("item_botole_01", stage.item.item_state);
	}

	[Fact]
	public void Back_key_does_nothing_while_bottom_limiter_is_set () {
		Play play = new Play();
		Played(play, "Stage07");
		// With bottom_limiter set, back leaves the intro letter open; cleared, the same back
		// closes it.
		play.manager.btn.bottom_limiter = true;
		Played(play, null, "back");
		Assert.True(((Manager07)play.manager).st02_ev_letter.letter_obj.activeSelf);
		play.manager.btn.bottom_limiter = false;
		Played(play, null, "back");
		Assert.False(((Manager07)play.manager).st02_ev_letter.letter_obj.activeSelf);
	}
}
