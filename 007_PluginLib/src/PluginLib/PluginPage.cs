using System.Windows.Controls;

namespace PluginLib
{
    /// <summary> 
    /// Plugin page base class: the container shows one page of the current plugin at a time.
    /// </summary>
    /// <remarks> All plugin pages should be derived from this base class. </remarks>
    public class PluginPage : UserControl
    {
        protected IPluginContainer m_picContainerApp;
        protected string m_sCaption;
        protected string m_sPageName;

        public PluginPage()
        {
        }

        public PluginPage(Plugin piParent)
        {
        }

        /// <summary> Name the container switches to this page by.
        /// </summary>
        public string PageName
        {
            get { return m_sPageName; }
        }

        public virtual uint Init(IPluginContainer picContainerApp)
        {
            m_picContainerApp = picContainerApp;
            return (uint)ReturnCode.RC_SUCCESS;
        }

        public virtual uint Start()
        {
            return (uint)ReturnCode.RC_SUCCESS;
        }

        public virtual uint Stop(ActionCode bSuspend)
        {
            return (uint)ReturnCode.RC_SUCCESS;
        }

        public virtual uint Save()
        {
            return (uint)ReturnCode.RC_SUCCESS;
        }

        public virtual void Refresh(ActionCode bRefresh)
        {
        }
    }
}
