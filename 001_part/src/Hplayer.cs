/*
 * Runs the opening-movie step of the tutorial. The object named as the movie asks a yes/no
 * question, and yes opens an external link and sets the static isPlay. A later instance started
 * with isPlay set plays videoName full screen, and any other instance ends the tutorial. The
 * tutorial ends after the popup closes or after the app resumes from the movie.
 */
using TorroRo;
using UnityEngine;

public class Hplayer : MonoBehaviour
{
    [SerializeField]
    string videoName;

    bool isMoPlayer=false;
    bool isOk;

    Transform popup;

    static bool isPlay = false;

    void Start()
    {
        Application.runInBackground = false;

        if (name.Equals("Seven Kingdom Movie1.mp4"))
        {
            popup = PublicPopup.My.transform.FindChild("TextPopup21000");
            PublicPopup.yesAnoPopupOpen("오프닝 동영상을 보시겠습니까?", 
                delegate()
                {
                    Application.OpenURL("https://youtu.be/RTOjpMOF-G8");
                    isPlay = true;
                }, null);
        }
        else if (isPlay)
        {
            isMoPlayer = true;
            Handheld.PlayFullScreenMovie(videoName, Color.black, FullScreenMovieControlMode.Full);
        }
        else
        {
            TutorialManager.My.endTutorial();
        }

    }

    void Update()
    {
        if (isOk && !popup.gameObject.activeSelf)
        {
            isOk = false;
            Application.runInBackground = true;
            popup = null;
            TutorialManager.My.endTutorial();
        }

        // Waits for the popup child to become active, then clears the name so this check stops and
        // the block above ends the tutorial once the popup closes.
        if (name.Equals("Seven Kingdom Movie1.mp4"))
        {
            if (popup.gameObject.activeSelf && !isOk)
            {
                isOk = true;
                name = string.Empty;
            }
        }
    }

    void OnApplicationPause(bool isPause)
    {
        if (isMoPlayer && !isPause)
        {
            isMoPlayer = false;
            TutorialManager.My.endTutorial();
        }
    }
}
