/*
 * Quits the application when Escape is pressed; Quit can also be called directly.
 */
using UnityEngine;

public class QuitGame : MonoBehaviour {
    private void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            Quit();
        }
    }

    public void Quit() {
        Application.Quit();
    }
}
