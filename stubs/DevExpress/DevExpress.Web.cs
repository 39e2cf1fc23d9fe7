// DevExpress.Web 的替代品 (stand-in)：DevExpress 不在 NuGet，只寫 pms 用到的成員。
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web.ASPxMenu
{
    // 選單：顯示可見項目為連結，子項目巢狀
    [ParseChildren(true)]
    public class ASPxMenu : Control
    {
        private MenuItemCollection myItems = new MenuItemCollection();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public MenuItemCollection Items { get { return myItems; } }

        /// <summary>
        /// This renders only nested ul, li and a tags, with no styling or script. DevExpress's
        /// ASPxMenu renders its own styled menu markup with client-side behavior.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            myItems.Render(writer);
        }

        // 項目的文字、連結、提示及顯示存入 ViewState，PostBack 時保留
        protected override object SaveViewState()
        {
            ArrayList myState = new ArrayList();
            foreach (MenuItem item in myItems.All()) { myState.Add(new object[] { item.Text, item.NavigateUrl, item.ToolTip, item.Visible }); }
            return myState;
        }

        protected override void LoadViewState(object savedState)
        {
            IEnumerator myState = ((ArrayList)savedState).GetEnumerator();
            foreach (MenuItem item in myItems.All())
            {
                myState.MoveNext();
                object[] myValues = (object[])myState.Current;
                item.Text = (string)myValues[0];
                item.NavigateUrl = (string)myValues[1];
                item.ToolTip = (string)myValues[2];
                item.Visible = (bool)myValues[3];
            }
        }
    }

    [ParseChildren(true)]
    public class MenuItem
    {
        private MenuItemCollection myItems = new MenuItemCollection();

        public MenuItem() { Visible = true; }

        public string Name { get; set; }
        public string Text { get; set; }
        public string NavigateUrl { get; set; }
        public string ToolTip { get; set; }
        public bool Visible { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public MenuItemCollection Items { get { return myItems; } }
    }

    public class MenuItemCollection : List<MenuItem>
    {
        // 各層中找名稱相同的項目
        public MenuItem FindByName(string name)
        {
            return All().FirstOrDefault(item => item.Name == name);
        }

        internal IEnumerable<MenuItem> All()
        {
            foreach (MenuItem item in this)
            {
                yield return item;
                foreach (MenuItem child in item.Items.All()) { yield return child; }
            }
        }

        internal void Render(HtmlTextWriter writer)
        {
            writer.RenderBeginTag(HtmlTextWriterTag.Ul);
            foreach (MenuItem item in this)
            {
                if (!item.Visible) { continue; }
                writer.RenderBeginTag(HtmlTextWriterTag.Li);
                if (!string.IsNullOrEmpty(item.NavigateUrl)) { writer.AddAttribute(HtmlTextWriterAttribute.Href, item.NavigateUrl); }
                if (!string.IsNullOrEmpty(item.ToolTip)) { writer.AddAttribute(HtmlTextWriterAttribute.Title, item.ToolTip); }
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                writer.WriteEncodedText(item.Text ?? "");
                writer.RenderEndTag();
                if (item.Items.Count > 0) { item.Items.Render(writer); }
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }
    }
}

namespace DevExpress.Web.ASPxEditors
{
    public class ASPxMemo : TextBox
    {
        public ASPxMemo() { TextMode = TextBoxMode.MultiLine; }
    }

    public class ASPxTextBox : TextBox { }

    public class ASPxHyperLink : HyperLink { }
}

namespace DevExpress.Web.ASPxPopupControl
{
    // 彈出視窗：隱藏，由用戶端顯示
    public class ASPxPopupControl : Panel
    {
        /// <summary>
        /// This only hides a plain Panel with an inline style. DevExpress's ASPxPopupControl
        /// renders a popup window with a client-side API for showing and hiding it, which this
        /// class lacks.
        /// </summary>
        public ASPxPopupControl() { Style["display"] = "none"; }
    }
}
