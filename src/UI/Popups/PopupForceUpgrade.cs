/*
 * Upgrade prompt popup that reports being shown, with the app version, and opens an external link
 * when upgrade is pressed.
 */
using Core.Analytics;
using Core.Utils;
using UnityEngine;

namespace UI.Popups
{
	public class PopupForceUpgrade : PopupBase
	{
		public const string PREFAB_NAME = "Prefabs/Popups/ForceUpgradePopup";

		protected override void Awake()
		{
			base.Awake();

			Dispatcher.SendEvent("forced_upgrade_popup", "game_edition_version", Application.version);
		}

		public void OnUpgradePressed()
		{
			Application.OpenURL("http://onelink.to/example");
		}

		/// <summary>
		/// Empty override with no base call, so PopupBase's own Close logic never runs for this
		/// popup.
		/// </summary>
		protected override void Close()
		{
		}
	}
}
