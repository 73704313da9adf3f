/*
 * Empty MonoBehaviour whose Start, Update and BackPressed methods do nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuSceneAmbient : MonoBehaviour {
	void Start () {
    }
    private void Update() {
    }
    public void BackPressed() {
    }
}
