/*
 * Runs the opening scene. Start blocks the screen and waits one second before setting up ads,
 * music, the fade-in and the bottom toolbar, then shows opening text 0. Back key presses drive the
 * scene through opening_cnt. The first press brings the characters in and shows text 4. The second
 * press leaves for Stage01. After that the counter is 2, so later presses match neither branch and
 * only do the base handling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Opening : GameManager
{
    int opening_cnt = 0;
    public GameObject opening_hero;
    public GameObject opening_bba;

    // 開始処理変更
    protected override IEnumerator Start()
    {
        screen.blocker.SetActive(true);

        StartLocationSet(GameEngine.stage_num);

        yield return new WaitForSeconds(1.0f);
        
        AdsInit();

        AudioController.PlayMusic("bgm_op");
        yield return StartCoroutine(MainFadeIn(2.0f));
        yield return StartCoroutine(OpeningToolbar());

        UpscreenShow("TextShow", "upscreen");
        TextShow("Opening", 0);
    }

    //---------- Stage固有更新処理 ----------
    protected override void StageUpdate()
    {
    }

    //---------- Gimmic ----------
    protected override void Gimmic(Transform obj3d = null, Transform obj2d = null)
    {
        base.Gimmic(obj3d, obj2d);
        var object_name = string.Empty;
        var gmc_name = string.Empty;
        if (obj3d != null) object_name = obj3d.name;
        if (obj2d != null) gmc_name = obj2d.name;
    }

    //---------- 場所移動用タップ ----------
    public override void LocationEvent(int screen_num)
    {
        switch(screen_num)
        {
            case 0:
                break;
            case 1:
                break;
            case 2:
                break;
            case 3:
                break;
        }
    }

    //---------- UIのタップ処理 ----------
    public override void TapBtnAction()
    {
        base.TapBtnAction();
        var tap_name = ui.text.text_gimmic;
    }

    //---------- バックキー処理 ----------
    public override void BackBtnAction()
    {
        base.BackBtnAction();
        // opening_cnt is raised inside CharacterIn and GoStage01, so this branch choice moves
        // forward one step per press.
        if(opening_cnt == 0)
        {
            StartCoroutine(CharacterIn());
        }
        else if(opening_cnt == 1)
        {
            GoStage01();
        }
    }

    IEnumerator OpeningToolbar()
    {
        var bottom_fade = ui.tool.bottom.obj.GetComponent<ImageFade>();
        ui.tool.bottom.obj.SetActive(true);

        // The fade is started and not awaited; the fixed 0.5 second wait matches the fade length
        // passed in.
        StartCoroutine(bottom_fade.FadeStart(0.5f));
        yield return new WaitForSeconds(0.5f);
    }

    IEnumerator CharacterIn()
    {
        // The counter is raised before any wait, so from here on the next back press goes to
        // GoStage01 even while the characters are still appearing.
        opening_cnt++;

        AudioController.Play("comm_step");
        yield return new WaitForSeconds(0.5f);

        opening_hero.SetActive(true);
        opening_bba.SetActive(true);
        yield return new WaitForSeconds(2.0f);

        UpscreenShow("TextShow", "upscreen");
        TextShow("Opening", 4);
    }

    void GoStage01()
    {
        // Both toolbars and the screen are turned off before the music fades over one second and
        // the scene change starts.
        ui.tool.top.obj.SetActive(false);
        ui.tool.bottom.obj.SetActive(false);
        ScreenActive(false);
        opening_cnt++;

        AudioController.StopMusic(1.0f);
        StartCoroutine(SceneMove("Stage01"));
    }
}
