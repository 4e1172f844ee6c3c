/*
 * Side notification shown while the separatism manager reports provinces with high separatism. Its
 * private action steps through those provinces one per click, moving the camera to each and
 * switching both the map and the context menu to the society view. UpdateState expires the
 * notification when the manager is missing or its list is empty, and otherwise leaves the expiry
 * flag as it was.
 */
using System.Collections.Generic;
using UnityEngine;

public class SeparatismLevelNotification : GameNotification
{

    private class SeparatismLevelAction : BaseAction
    {

        public SeparatismLevelAction(Realpolitiks.Separatism.SeparatismListManager separatismManager)
        {
            CurrentSeparatismManager = separatismManager;
            // The list is taken from the manager once, at construction, and read on every Execute.
            HighSeparatismLevelsList = separatismManager.ProvincesWithHighSeparatismLevel;
            // Starts at -1 so the first Execute selects index 0.
            CurrentIndex = -1;
            CameraSelector = GlobalManager.Instance.camSelector;
        }

        #region Properties

        public Realpolitiks.Separatism.SeparatismListManager CurrentSeparatismManager { get; private set; }

        private List<PlayerProvince> HighSeparatismLevelsList { get; set; }

        private int CurrentIndex { get; set; }

        private CameraController CameraSelector { get; set; }

        #endregion

        public override void Execute()
        {
            int count = HighSeparatismLevelsList.Count;

            // An empty list leaves both the camera and the index untouched.
            if (count <= 0)
            {
                return;
            }

            CurrentIndex += 1;

            // Wraps around: with 3 provinces, successive clicks select 0, 1, 2, then 0 again. If
            // the list has shrunk below the index, it also restarts at 0.
            CurrentIndex = CurrentIndex < count ? CurrentIndex : 0;

            PlayerProvince tmpPlayerProvince = HighSeparatismLevelsList[CurrentIndex];

            // A null entry, or one without a map instance, still uses up its index, so the next
            // click moves on to the following province.
            if (tmpPlayerProvince != null && tmpPlayerProvince.InstanceOnMap != null)
            {
                CameraSelector.SelectProvince(tmpPlayerProvince.InstanceOnMap);
                CameraSelector.SetTarget(tmpPlayerProvince.InstanceOnMap.Pos);

                // Both the map view and the UI menu get the SOCIETY context, which keeps the two
                // in step.
                GlobalManager.Instance.WorldData.MapContextView.SetContext(MapContextView.ContexView.SOCIETY);
                UnityUiRoot.Instance.ContextViewMenu.SetMapContex(MapContextView.ContexView.SOCIETY);
            }

        }

    }

    public SeparatismLevelNotification(Realpolitiks.Separatism.SeparatismListManager separatismManager)
        : base(GameNotificationType.SIDE_NOTIFICATION, GameNotificationCategory.INTERNAL_INFO, IconNotificationType.HIGH_SEPARATISM_LEVEL)
    {
        CurrentSeparatismManager = separatismManager;

        NotificationAction = new SeparatismLevelAction(CurrentSeparatismManager);
    }

    #region Properties

    public Realpolitiks.Separatism.SeparatismListManager CurrentSeparatismManager { get; private set; }

    #endregion

    public override void UpdateState()
    {
        base.UpdateState();

        // Only ever sets expiry to true; a list that fills again does not clear HasExpired here.
        if (CurrentSeparatismManager == null || CurrentSeparatismManager.ProvincesWithHighSeparatismLevel.Count == 0)
        {
            HasExpired = true;
            return;
        }

    }

}
