/*
 * Builds one MenuListData for each child of the Menu root in the embedded MenuSetting XML
 * resource, keyed by the child's element name.
 */
using System.Xml;
using System.Collections.Generic;

namespace DM65DeskTop
{
    /// <summary>
    /// 测量界面
    /// </summary>
    public class MenuSetting
    {       
        public Dictionary<string, MenuListData> menuDataListDic = new Dictionary<string, MenuListData>();


        public bool LoadMenuSetting()
        {
            XmlDocument doc = new XmlDocument();
            string str = Properties.Resources.MenuSetting;
            doc.LoadXml(str);
            foreach (XmlNode node in doc.SelectSingleNode("Menu").ChildNodes)
            {
                var item = node.Name;
                var listData = new MenuListData(node, null);
                // Dictionary.Add throws on a repeated element name. LoadMenuSetting returns true
                // whenever it gets past the loop without throwing.
                menuDataListDic.Add(item, listData);
            }
            return true;
        }
    }
}
