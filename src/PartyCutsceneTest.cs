/*
 * One public handler loads the "Main" level through LoadingScreen.LoadLevel.
 */
using UnityEngine;

public class PartyCutsceneTest : MonoBehaviour {

    public void BackButtonPressed(){
        LoadingScreen.LoadLevel("Main");
    }

}
