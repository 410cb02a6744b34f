using System;

namespace libGalbeNexInfo
{
    public class ItemStatus
    {
        /// <summary>
        /// This item's course
        /// </summary>
        public enum eItemType : int
        {
            Alert,
            SoftwareUpdate,
        }

        public enum eItemState : int
        {
            NotApplicable,
            Presented,                  // In MVM, Item has been displayed but not yet viewied,
            Viewed,                     // In MVM, Item has been displayed and viewed
            Downloaded,                 // Downloaded an item
            Installed                   // Installed an item
        }

        private string m_sItemID;
        
        public string ItemID
        {
            get { return m_sItemID; }
            set { m_sItemID = value; }
        }

        private ItemStatus.eItemType m_itemType;

        public ItemStatus.eItemType Type
        {
            get { return m_itemType; }
            set { m_itemType = value; }
        }        
        public char TypeAsChar
        {
            get 
            {
                switch (m_itemType)
                {
                    case eItemType.Alert: return 'a';
                    case eItemType.SoftwareUpdate: return 's';
                    default: throw new NotSupportedException("Unrecognized eTypeType value!");
                }
            }
        }

        private eItemState m_itemState;

        public ItemStatus.eItemState State
        {
            get { return m_itemState; }
            set { m_itemState = value; }
        }

        public ItemStatus(string sItemID, ItemStatus.eItemType itemType, ItemStatus.eItemState itemState)
        {
            this.m_sItemID = sItemID;
            this.m_itemType = itemType;
            this.m_itemState = itemState;
        }



    }//class ItemStatus
}//namespace libGalbeNexInfo
