using System.Collections;
using UnityEngine;

/// <summary>
/// Keeps the cleared stage on the device and reports it to the game's server.
/// </summary>
public class ClearManager : MonoBehaviour {
	public string server_url;

	public void StageSave () {
		PlayerPrefs.SetInt("clear_stage", GameEngine.stage_num);
		PlayerPrefs.Save();
	}

	public IEnumerator ServerSend () {
		WWWForm form = new WWWForm();
		form.AddField("stage", GameEngine.stage_num);
		WWW www = new WWW(server_url, form);
		yield return www;
	}
}
