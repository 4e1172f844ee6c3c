/*
 * The NGO main window builds its organization list when spawned, registers itself in UnityUiRoot
 * so other UI such as the NGO button can reach it, refreshes the list before each showing and
 * closes any open popup when it hides.
 */
using UnityEngine;

namespace DLC.NGO
{
	public class UiNgoMainWindow : UiBaseWindow
	{
		public override void OnSpawn()
		{
			base.OnSpawn();

			organizationViewList.Initialize();


			// Registration comes after the list is initialized, so the window is reachable only
			// once its list holds every organization.
			UnityUiRoot.Instance.NgoMainWindow = this;
		}

		[SerializeField]
		private UiOrganizationViewList organizationViewList;

		private void RefreshViews()
		{
			organizationViewList.RefreshViews();
		}

		protected override void OnBeforeShowWindow()
		{
			if (organizationViewList.isActiveAndEnabled)
				RefreshViews();
		}


		public override void HideWindow()
		{
			// A yes/no popup opened from an organization view would otherwise stay on screen after
			// this window is gone.
			if (UnityUiRoot.Instance.PopupWindow.IsWindowVisible)
				UnityUiRoot.Instance.PopupWindow.HideWindow();

			base.HideWindow();
		}
	}
}
