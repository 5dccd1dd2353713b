using UnityEngine;

namespace UI
{
    /// <summary>
    /// Shows its window while CalvinorState loads the player's state.
    /// </summary>
    public class LoadingStateWaitingWindow : MonoBehaviour
    {
        public GameObject Window;

        public void LoadingState()
        {
            Window?.SetActive(true);
        }

        public void FinishLoading()
        {
            Window?.SetActive(false);
        }
    }
}
