/*
 * Shows an "unavailable" overlay for one DLC type until that DLC counts as present. A
 * self-activating icon whose DLC is already available hides the overlay in Awake. Every other icon
 * subscribes to the static load-finished event and hides the overlay when its type is reported.
 * OnDestroy unsubscribes the handler.
 */
using UnityEngine;
using UI;

namespace DLC
{
    public class UiDlcIcon : MonoBehaviour
    {
        #region Serealiezable fields

        [SerializeField]
        private DlcManager.EDlcType dlcType;

        public GameObject dlcUnavailableImage;

        /// <summary>
        /// When this is false, Awake never checks availability and waits only for the event.
        /// </summary>
        public bool isSelfActivating = false;
        #endregion

        #region Mono

        public void Awake()
        {
            if (isSelfActivating && DlcManager.IsDlcAvailable(dlcType))
            {
                SetDlcActive(true);
            }
            else
            {
                // The event is static and holds this handler until OnDestroy removes it.
                DlcManager.OnDlcLoadFinished += OnDlcLoaded;
            }
        }
        #endregion

        #region Public
        public void SetDlcActive(bool active)
        {
            // The flag is inverted: marking the DLC active hides the overlay.
            dlcUnavailableImage.SetActive(!active);
        }
        #endregion

        #region Private
        private void OnDestroy()
        {
            // On the self-activating path the handler was never added, and removing an absent
            // handler from a C# event does nothing.
            DlcManager.OnDlcLoadFinished -= OnDlcLoaded;
        }
        #endregion

        #region Delegates
        public void OnDlcLoaded(DlcManager.EDlcType dlcType)
        {
            // The parameter shadows the field, so this.dlcType names the serialized value.
            if (dlcType == this.dlcType)
            {
                SetDlcActive(true);
            }
        }
        #endregion
    }
}
