/*
 * Pairs a category name with a public list of DiagToolModel entries; the list stays null until a
 * caller assigns it.
 */
using System.Collections.Generic;
namespace PluginLib.Base
{
    public class LinkModel
    {
        public LinkModel()
        { 
        }
        private string _LinkName;
        public List<DiagToolModel> DiagToolmodelList;
		/// <summary> 分类名称
		/// </summary>
        public string LinkName
        {
            get { return _LinkName; }
            set { _LinkName = value; }
        }
    }
}
