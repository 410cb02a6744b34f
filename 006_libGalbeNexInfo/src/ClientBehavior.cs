using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Xml.Serialization;

using Microsoft.Win32;

using libGalbeNexInfo.Helper;

namespace libGalbeNexInfo
{
	public class ClientBehavior
	{
		// Build a formatted query string that can be sent to the server to report on
		// items that have interacted with the client.
        public string BuildQueryString()
        {
            // Produce a string in the following format:
            // id:type:state;id2:type2:state2;idN:typeN:stateN
            StringBuilder sb = new StringBuilder(m_listItemStatuses.Count);

            foreach (ItemStatus item in m_listItemStatuses)
            {
                sb.Append(item.ItemID + ":" + item.TypeAsChar + ":" + (int)item.State + ";");
            }

            return sb.ToString();
        }

        const string S_DOWNLOADED_KEY = "Downloaded";
        const string S_INSTALLED_KEY = "Installed";
        const string S_LAST_STATUS = "LastStatus";
        const string S_PRESENTED_KEY = "Presented";
        const string S_VIEWED_KEY = "Viewed";
        const string S_PLUGIN_REGPATH = @"HKEY_CURRENT_USER\SOFTWARE\Solvimex\TSU\Plugins";
        const string S_ALERTS_REGPATH = @"HKEY_CURRENT_USER\SOFTWARE\Solvimex\TSU\Plugins\alerts\Data Items";
        const string S_SWUPDATES_REGPATH = @"HKEY_CURRENT_USER\SOFTWARE\Solvimex\TSU\Plugins\swupdates\Data Items";
        const string S_REPORTED_ITEM_REGPATH = @"HKEY_CURRENT_USER\SOFTWARE\Solvimex\TSU\Reported\Data Items";

        private ItemStatus.eItemState GetAlertStatus(string sAlertID)
        {
            ItemStatus.eItemState resultState = ItemStatus.eItemState.NotApplicable;
            // Check registry, see what our current state is for this item.
            string sItemRegPath = S_ALERTS_REGPATH + @"\" + sAlertID;
            try
            {
                string presented = (string)Registry.GetValue(sItemRegPath, S_PRESENTED_KEY, null);
                if (presented == "1")
                {
                    resultState = ItemStatus.eItemState.Presented;
                }

                string viewed = (string)Registry.GetValue(sItemRegPath, S_VIEWED_KEY, null);
                if (viewed == "1")
                {
                    resultState = ItemStatus.eItemState.Viewed;
                }
            }
            catch (Exception)
            {
            }
            return resultState;
        }

        private ItemStatus.eItemState GetItemStateLastReported(string sItemID)
        {
            ItemStatus.eItemState resultState = ItemStatus.eItemState.NotApplicable;
            // Check registry, see what our current state is for this item.
            string sItemRegPath = S_REPORTED_ITEM_REGPATH + @"\" + sItemID;
            try
            {
                string lastStatus = (string)Registry.GetValue(sItemRegPath, S_LAST_STATUS, null);
                if (lastStatus != null)
                {
                    resultState = (ItemStatus.eItemState)Enum.Parse(typeof(ItemStatus.eItemState), lastStatus);
                }
                
            }
            catch (Exception)
            {
            }
            return resultState;
        }

        public void SaveLastReportedItemStates()
        {
            foreach (ItemStatus item in m_listItemStatuses)
            {
                SetItemStateLastReported(item);
            }
        }

        private void SetItemStateLastReported(ItemStatus itemStatus)
        {
            // Set registry, update our current state to a persistent version of itself.
            string sItemRegPath = S_REPORTED_ITEM_REGPATH + @"\" + itemStatus.ItemID;
            try
            {
                Registry.SetValue(sItemRegPath, S_LAST_STATUS, itemStatus.State);

            }
            catch (Exception)
            {
            }
        }

		// Determines if the currently read item state differs from what we last reported.
		// If it does, we need to report it back, and we set out as much.
		private bool ProcessAlert(out ItemStatus itemStatus, string sAlertID)
		{
			bool bChanged = false;
			itemStatus = null;

			ItemStatus.eItemState currentState = GetAlertStatus(sAlertID);
			ItemStatus.eItemState previousState = GetItemStateLastReported(sAlertID);

			if (currentState != previousState)
			{
				bChanged = true;
				itemStatus = new ItemStatus(sAlertID, ItemStatus.eItemType.Alert, currentState);
			}

            return bChanged;
		}

		private void ProcessAlerts()
		{
			CCmdReg cr = new CCmdReg();
			string[] rgsKey = null;
			if (cr.EnumRegSubKeys(ref rgsKey, S_ALERTS_REGPATH) == CMachInfo.ReturnCode.RC_SUCCESS)
			{
				foreach (string keyName in rgsKey)
				{
					ItemStatus itemStatus = null;
					if (ProcessAlert(out itemStatus, keyName))
					{
						m_listItemStatuses.Add(itemStatus);
					}
				}
			}
        }

        private ItemStatus.eItemState GetSwUpdateStatus(string sSwUpdateID)
        {
            ItemStatus.eItemState resultState = ItemStatus.eItemState.NotApplicable;
            // Check registry, see what our current state is for this item.
            string sItemRegPath = S_SWUPDATES_REGPATH + @"\" + sSwUpdateID;
            try
            {
                string presented = (string)Registry.GetValue(sItemRegPath, S_PRESENTED_KEY, null);
                if (presented == "1")
                {
                    resultState = ItemStatus.eItemState.Presented;
                }

                string viewed = (string)Registry.GetValue(sItemRegPath, S_VIEWED_KEY, null);
                if (viewed == "1")
                {
                    resultState = ItemStatus.eItemState.Viewed;
                }

                string downloaded = (string)Registry.GetValue(sItemRegPath, S_DOWNLOADED_KEY, null);
                if (downloaded == "1")
                {
                    resultState = ItemStatus.eItemState.Downloaded;
                }

                string installed = (string)Registry.GetValue(sItemRegPath, S_INSTALLED_KEY, null);
                if (installed == "1")
                {
                    resultState = ItemStatus.eItemState.Installed;
                }

            }
            catch (Exception)
            {
            }
            return resultState;
        }


        // Determines if the currently read item state differs from what we last reported.
        // If it does, we need to report it back, and we set out as much.
        private bool ProcessSwUpdate(out ItemStatus itemStatus, string sSwUpdateID)
        {
            bool bChanged = false;
            itemStatus = null;

            ItemStatus.eItemState currentState = GetSwUpdateStatus(sSwUpdateID);
            ItemStatus.eItemState previousState = GetItemStateLastReported(sSwUpdateID);

            if (currentState != previousState)
            {
                bChanged = true;
                itemStatus = new ItemStatus(sSwUpdateID, ItemStatus.eItemType.SoftwareUpdate, currentState);
            }

            return bChanged;
        }

        private void ProcessSwUpdates()
        {
			CCmdReg cr = new CCmdReg();
			string[] rgsKey = null;
			if (cr.EnumRegSubKeys(ref rgsKey, S_SWUPDATES_REGPATH) == CMachInfo.ReturnCode.RC_SUCCESS)
			{
				foreach (string keyName in rgsKey)
				{
					ItemStatus itemStatus = null;
					if (ProcessSwUpdate(out itemStatus, keyName))
					{
						m_listItemStatuses.Add(itemStatus);
					}
				}
			}
        }

        public void ProcessPluginData()
        {
            ProcessAlerts();
            ProcessSwUpdates();
        }

        // List to house items whose state changed since last reported.
        List<ItemStatus> m_listItemStatuses = new List<ItemStatus>();

	} // class ClientBehavior
} // namespace
