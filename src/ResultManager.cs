/*
 * Plays the ending and then the result screen as one timed chain. Ending_01 plays each TweenAlpha
 * forward and waits for its duration before the next, so every step starts after the previous fade
 * ends. The ending object is then swapped for a movie, which gets a fixed wait. After that come
 * the last text and the result fade, and finally Result_01 is started. ending_text must hold at
 * least three entries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResultManager : MonoBehaviour
{
    public GameObject ending_obj;
    public TweenAlpha ending_base;
    public TweenAlpha ending_hand;
    public TweenAlpha ending_male_hand;
    public TweenAlpha[] ending_text;
    public TweenAlpha ending_black;
    public MediaPlayerCtrl ending_movie;
    public GameObject ending_screen;

    public TweenAlpha result_obj;
    public GameObject result_base;
    public TweenAlpha result_staff;
    public GameObject result_thanks;
    public GameObject result_frame;
    public TweenAlpha fade_white;

    public IEnumerator Ending_01()
    {
        ending_obj.SetActive(true);
        result_obj.gameObject.SetActive(true);
        // Places the ending screen at its parent's origin before anything fades in.
        ending_screen.transform.localPosition = new Vector3(0, 0, 0);
        yield return new WaitForSeconds(1.0f);
        // The white fade object is turned off only one second after the ending and result objects
        // are active.
        fade_white.gameObject.SetActive(false);

        AudioController.PlayMusic("bgm_ending");

        ending_base.PlayForward();
        yield return new WaitForSeconds(ending_base.duration);

        ending_hand.PlayForward();
        yield return new WaitForSeconds(ending_hand.duration);

        ending_text[0].PlayForward();
        yield return new WaitForSeconds(ending_text[0].duration);

        ending_text[1].PlayForward();
        yield return new WaitForSeconds(ending_text[1].duration);

        ending_male_hand.PlayForward();
        yield return new WaitForSeconds(ending_male_hand.duration);

        ending_black.PlayForward();
        yield return new WaitForSeconds(ending_black.duration);

        ending_obj.SetActive(false);
        ending_movie.Play();
        // This wait is a fixed length and does not depend on the movie's state.
        yield return new WaitForSeconds(19.5f);

        ending_text[2].PlayForward();
        yield return new WaitForSeconds(3.0f);

        result_obj.PlayForward();
        // One extra second is kept after the result fade finishes.
        yield return new WaitForSeconds(result_obj.duration + 1.0f);

        // This is started as its own coroutine, so Ending_01 finishes without waiting for the
        // credits.
        StartCoroutine(Result_01());
    }
    public IEnumerator Result_01()
    {
        result_base.SetActive(true);
        yield return new WaitForSeconds(2.0f);

        result_staff.PlayForward();
        yield return new WaitForSeconds(4.0f);

        // The staff credits stay visible for four seconds and then fade back out, with two seconds
        // allowed for that.
        result_staff.PlayReverse();
        yield return new WaitForSeconds(2.0f);

        result_thanks.SetActive(true);
        yield return new WaitForSeconds(2.0f);

        result_frame.SetActive(true);
    }
}
