/*
 * Shows a letter panel and pages through its texts. LetterShow fades the base in, waits for the
 * fade to finish, and only then shows the chosen text. LetterText moves to the next entry.
 * LetterHide reverses the order: it hides the label before fading the base out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LetterEvent : MonoBehaviour
{
    public GameObject letter_obj;
    public TweenAlpha letter_base;
    public UILabel letter_label;
    [TextArea(3, 3)] public string[] letter_texts;
    public int text_point;

    public IEnumerator LetterShow(int num)
    {
        letter_obj.SetActive(true);
        letter_base.PlayForward();
        yield return new WaitForSeconds(letter_base.duration);

        // num must be a valid index into letter_texts, or the next line throws.
        text_point = num;
        letter_label.text = letter_texts[text_point];
        letter_label.gameObject.SetActive(true);
    }

    public void LetterText()
    {
        // Paging stops at the last entry.
        if (text_point < letter_texts.Length - 1)
        {
            text_point++;
        }
        // At the last entry the same text is assigned again.
        letter_label.text = letter_texts[text_point];
    }

    public IEnumerator LetterHide()
    {
        letter_label.gameObject.SetActive(false);
        letter_base.PlayReverse();
        yield return new WaitForSeconds(letter_base.duration);
        letter_obj.SetActive(false);
    }
}
