public partial class MainPage
{
    protected global::System.Web.UI.WebControls.Label labDay;
    protected global::System.Web.UI.WebControls.Label labUser;
    protected global::System.Web.UI.WebControls.Label labGroup;
    protected global::System.Web.UI.WebControls.Label labHouse;
    protected global::System.Web.UI.WebControls.Label labWCB;
    protected global::DevExpress.Web.ASPxMenu.ASPxMenu ASPxMenu1;
    protected global::System.Web.UI.WebControls.Label labMap;
    protected global::DevExpress.Web.ASPxEditors.ASPxMemo ASPxMemoSMS;
    protected global::DevExpress.Web.ASPxEditors.ASPxTextBox ASPxTextBoxSMS;
    protected global::System.Web.UI.WebControls.Label labCOPYRIGHT;
}
