/*
 * A plain data holder for one diagnostic tool entry: a visibility flag stored as an int, a name,
 * an identity string, and icon and executable paths, each exposed through a get/set property over
 * its own backing field.
 */
namespace PluginLib.Base
{
    public class DiagToolModel
    {
        public DiagToolModel()
        { }
        private int _WindowVisible;
        private string _ToolName;
        private string _Identity;
        private string _ToolIconPath;
        private string _ToolExePath;

		/// <summary>  窗口是否可视
		/// </summary>
        public int WindowVisible
        {
            get { return _WindowVisible; }
            set { _WindowVisible = value; }
        }

		/// <summary> 工具名称
		/// </summary>
        public string ToolName
        {
            get { return _ToolName; }
            set { _ToolName = value; }
        }

		/// <summary> 工具唯一ID
		/// </summary>
		public string ToolIdentity
		{
			// ToolIdentity reads and writes the field _Identity, so the property name and the
			// field name differ.
			get { return _Identity; }
			set { _Identity = value; }
		}

		/// <summary> 工具ICON路径
		/// </summary>
        public string ToolIconPath
        {
            get { return _ToolIconPath; }
            set { _ToolIconPath = value; }
        }
		/// <summary> 工具路径
		/// </summary>
        public string ToolExePath
        {
            get { return _ToolExePath; }
            set { _ToolExePath = value; }
        }
    }
}
