using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using DevExpress.Web.ASPxMenu;

using dblib;
using System.Collections.Generic;
using System.Globalization;
using mainlib;
using System.Web.Profile;
using System.Web.Configuration;

using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxPopupControl;

public partial class MainPage : System.Web.UI.MasterPage
{
    // 常數設定
    private const int CONST_SUCCEED = 0; //成功
    private const int CONST_FAILURE = 1; //失敗

    /// <summary>
    /// CONST_L1 seeds the placeholder USER_PREM in SMSOK_Click through Convert.ToInt16, giving 1.
    /// </summary>
    private string CONST_L1 = "1";
    private string CONST_L2 = "2";
    private string CONST_L3 = "3";

    /// <summary>
    /// Searches the whole page rather than this master page, so controls in content pages and in
    /// the popup are reachable by ID.
    /// </summary>
    public T FindControl<T>(string id) where T : Control
    {
        return FindControl<T>(this.Page, id);
    }

    /// <summary>
    /// Depth-first search that returns the first control of type T whose ID matches
    /// case-insensitively, or null (default of a reference type) when none matches.
    /// </summary>
    public static T FindControl<T>(Control startingControl, string id) where T : Control
    {
        T found = default(T);
        int controlCount = startingControl.Controls.Count;

        if (controlCount > 0)
        {
            for (int i = 0; i < controlCount; i++)
            {
                Control activeControl = startingControl.Controls[i];
                // A control of type T whose ID differs is skipped without searching its children,
                // because recursion only happens in the else branch.
                if (activeControl is T)
                {
                    found = startingControl.Controls[i] as T;
                    if (string.Compare(id, found.ID, true) == 0)
                        break;
                    else found = default(T);
                }
                else
                {
                    // Recurses into any control that is not a T and stops the loop as soon as a
                    // match comes back from a subtree.
                    found = MainPage.FindControl<T>(activeControl, id);
                    if (found != null)
                        break;
                }
            }
        }

        return found;
    }

    /// <summary>
    /// 顯示slert訊息
    /// </summary>
    /// <param name="mesg"></param>
    public void showAlert(string mesg)
    {
        // The message is encoded with JavaScriptStringEncode so quotes or line breaks in it cannot
        // end the alert string early. Every call uses the key "ALERT", and ScriptManager keeps
        // only the first script per type and key, so only the first alert in a request is shown.
        ScriptManager.RegisterStartupScript(this,
                        this.GetType(),
                        "ALERT",
                        "alert('" + HttpUtility.JavaScriptStringEncode(mesg) + "');",
                        true); 
    }

    /// <summary>
    /// Menu, caption, weather and popup reset run only on the first request. Header labels are
    /// refilled on every request, postbacks included, and read Session keys LoginUserId,
    /// LoginUserName and LoginUserDept, which must already be set.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        mainfunc mf = new mainfunc();
        List<cSYS_menudat> mySYS_menudmp = new List<cSYS_menudat>();

        if (!Page.IsPostBack)
        {
            // 遞出主功能選單
            // 查詢SYS_menudat & SYS_menudathq 填入 cSYS_munudat & MenuItem

            using (NEWPMSEntities NEWPMS = new NEWPMSEntities())
            {
                // Every row is copied into mySYS_menudmp, including voided rows and rows with no
                // matching menu item, so the caption lookup below can match any of them.
                var myMenuitemSYS_menudat = from db in NEWPMS.SYS_menudat select db;
                foreach (var item in myMenuitemSYS_menudat)
                {
                    cSYS_menudat t = new cSYS_menudat();
                    t.MsgId = item.MsgId.Trim();
                    t.MENU_ID = item.MENU_ID.Trim();
                    t.MENU_URL = mf.ISDBNULLT(item.MENU_URL.Trim());
                    t.MENU_TEXT = item.MENU_TEXT.Trim();
                    t.MENU_LEVEL = item.MENU_LEVEL.Value;
                    t.MENU_VOID = item.MENU_VOID.Value;
                    t.MENU_KEY = item.MENU_KEY.Trim();
                    t.URL_KEY = item.URL_KEY.Trim();
                    mySYS_menudmp.Add(t);

                    // Menu items are matched by Name to MENU_ID. Rows whose ID has no item only
                    // feed the caption list.
                    DevExpress.Web.ASPxMenu.MenuItem myMenuitem = ASPxMenu1.Items.FindByName(t.MENU_ID);
                    if (myMenuitem != null)
                    {
                        myMenuitem.Visible = true;
                        // MENU_VOID of 0 keeps the item shown. Any other value hides it.
                        if (t.MENU_VOID == 0)
                        {
                            // 有值取代無值
                            if (t.MENU_URL.Length > 0) {
                                myMenuitem.Text = t.MENU_TEXT; }
                            else {
                                // With no URL the item is a heading, and the text is prefixed with
                                // six characters of MENU_ID starting at index 4. For an ID like
                                // "Item120300" that gives "120300". The ID must be at least 10
                                // characters long, or Substring throws.
                                myMenuitem.Text = t.MENU_ID.Substring(4, 6) + t.MENU_TEXT; }

                            if (t.MENU_URL.Length > 0)
                            {
                                int EndIndex = t.MENU_URL.IndexOf("aspx");
                                if (EndIndex >= 0)
                                {
                                    // A URL like "X.aspx" becomes "X.aspx?Sel=X.aspx", and the Sel
                                    // value is what the caption lookup below compares against
                                    // MENU_URL. URLs without "aspx" get no link.
                                    myMenuitem.NavigateUrl = t.MENU_URL + "?Sel=" + t.MENU_URL;
                                    myMenuitem.ToolTip = t.MENU_URL;
                                }
                            }
                        }
                        else { myMenuitem.Visible = false; }
                    }
                }

                // The second table is handled like the first, and its items can overwrite the
                // text, link or visibility already set for the same MENU_ID.
                var myMenuitemSYS_menudathq = from db in NEWPMS.SYS_menudathq select db;
                foreach (var item in myMenuitemSYS_menudathq)
                {
                    cSYS_menudat t = new cSYS_menudat();
                    t.MsgId = item.MsgId.Trim();
                    t.MENU_ID = item.MENU_ID.Trim();
                    t.MENU_URL = mf.ISDBNULLT(item.MENU_URL.Trim());
                    t.MENU_TEXT = item.MENU_TEXT.Trim();
                    t.MENU_LEVEL = item.MENU_LEVEL.Value;
                    t.MENU_VOID = item.MENU_VOID.Value;
                    t.MENU_KEY = item.MENU_KEY.Trim();
                    t.URL_KEY = item.URL_KEY.Trim();
                    mySYS_menudmp.Add(t);

                    DevExpress.Web.ASPxMenu.MenuItem myMenuitem = ASPxMenu1.Items.FindByName(t.MENU_ID);
                    if (myMenuitem != null)
                    {
                        myMenuitem.Visible = true;
                        if (t.MENU_VOID == 0 )
                        {
                            // 有值取代無值
                            if (t.MENU_URL.Length > 0) {
                                myMenuitem.Text = t.MENU_TEXT; }
                            else {
                                // Here the prefix is six characters from index 2, so these IDs
                                // must be at least 8 characters long.
                                myMenuitem.Text = t.MENU_ID.Substring(2,6) + t.MENU_TEXT; }

                            if (t.MENU_URL.Length > 0)
                            {
                                int EndIndex = t.MENU_URL.IndexOf("aspx");
                                if (EndIndex >= 0)
                                {
                                    myMenuitem.NavigateUrl = t.MENU_URL + "?Sel=" + t.MENU_URL;
                                    myMenuitem.ToolTip = t.MENU_URL;
                                }
                            }
                        }
                        else { myMenuitem.Visible = false; }
                    }
                }
            }
            
            {   // 選項功能頁面設定
                Boolean found = false;
                // A missing Sel value is null and matches no row, which leads to the empty
                // caption.
                string str = Request.QueryString["Sel"];

                cSYS_menudat mymenuitem = new cSYS_menudat();
                for (int i = 0; i < mySYS_menudmp.Count; i++)
                {
                    // The first row whose MENU_URL equals Sel supplies the caption. Rows from the
                    // main table come before rows from the second table.
                    if ( mySYS_menudmp[i].MENU_URL == str )
                    {
                         labMap.Text = mySYS_menudmp[i].MENU_TEXT;

                         mymenuitem = mySYS_menudmp[i];
                        found = true;
                    }
                    if (found) { break; }
                }
                // 找不到，未設在主功能選項的頁面
                if (found == false )
                {
                    // No match means a blank caption, except the site map page, which gets a fixed
                    // caption. On a match where MENU_ID equals MENU_TEXT, the caption saved
                    // earlier in Session "MenuitemSel" is reused. Any other match saves its text
                    // there, and Session.Add replaces an older value.
                    str = Request.QueryString["Sel"];
                    if (str == "SYS_sitemap.aspx")
                    {  labMap.Text = "網站地圖";  }
                    else
                    {  labMap.Text = "";  }
                } else if (mymenuitem.MENU_ID == mymenuitem.MENU_TEXT )
                { labMap.Text = this.Session["MenuitemSel"].ToString();  }
                else
                { this.Session.Add("MenuitemSel", labMap.Text); }
            }

            // 取前置查詢氣象局城市天氣資訊登錄到 Session，避免PostBack頻繁造成短時間內大量查詢超過RSS頻率的錯誤
            {
                string title = string.Empty;
                try
                {   // 用戶登入所屬門市的城市名稱找天氣狀況
                    // The user's office name becomes the area for the weather query. A missing
                    // LoginUserId, a failed query or an empty result list, which makes First
                    // throw, all land in the catch.
                    string pOFFICE = mf.GetUserID_OFFICE(this.Session["LoginUserId"].ToString());

                    // 查詢天氣狀況
                    List<WcfCWB> myWcfCWB = new List<WcfCWB>();
                    WcfCWB WcfCWB01 = new WcfCWB();
                    WcfCWB01.url = "";
                    WcfCWB01.area = pOFFICE;
                    WcfCWB01.title = "";
                    WcfCWB01.link = "";
                    WcfCWB01.description = "";
                    myWcfCWB = mf.JsonSelectCWB(WcfCWB01);
                    // Only the title of the first returned entry is kept, and it is cached in
                    // Session so later postbacks read it without querying again.
                    title = myWcfCWB.First().title;
                    this.Session.Add("WCBstring", title);
                }
                catch (Exception EX)
                {
                    // The fallback repeats the same query with area 臺北市.
                    List<WcfCWB> myWcfCWB = new List<WcfCWB>();
                    WcfCWB WcfCWB01 = new WcfCWB();
                    WcfCWB01.url = "";
                    WcfCWB01.area = "臺北市";
                    WcfCWB01.title = "";
                    WcfCWB01.link = "";
                    WcfCWB01.description = "";
                    myWcfCWB = mf.JsonSelectCWB(WcfCWB01);
                    title = myWcfCWB.First().title;
                    this.Session.Add("WCBstring", title);
                }

                // SMS訊息發送
                {
                    // The memo and text box are found through the popup control, then cleared so
                    // the popup opens empty on a fresh page.
                    ASPxPopupControl ASPxPopupControlSMS = this.FindControl<ASPxPopupControl>("ASPxPopupControlSMS");

                    ASPxMemo myASPxLabelMSG = FindControl<ASPxMemo>(ASPxPopupControlSMS, "ASPxMemoSMS");
                    myASPxLabelMSG.Text = string.Empty;

                    ASPxTextBox myASPxTextBoxSMS = FindControl<ASPxTextBox>(ASPxPopupControlSMS, "ASPxTextBoxSMS");
                    myASPxTextBoxSMS.Text = string.Empty;
                }
            }
        }

        // 抬頭訊息
        {
            // Runs on every request, postbacks included.
            this.Page.Title = mf.SetPageTitleName();
            labCOPYRIGHT.Text = mf.CopyRightLabel();
        }

        // 抬頭日期資訊
        DevExpress.Web.ASPxMenu.MenuItem myTitleMenuitem = ASPxMenu1.Items.FindByName("Item9999");
        // Store name is looked up from the login ID on every request.
        labUser.Text = this.Session["LoginUserName"].ToString();
        labGroup.Text = this.Session["LoginUserDept"].ToString();
        labHouse.Text = mf.GetUserNM_STORE(this.Session["LoginUserId"].ToString());
        {   // 抬頭左側顯示當日時間

            int colorDayOfWeek = 0;
            DateTime dtime = DateTime.Now;
            // TaiwanCalendar counts years as the Gregorian year minus 1911. Month and day match
            // the Gregorian calendar.
            TaiwanCalendar tcal = new TaiwanCalendar();
            // The DayOfWeek enum's English name is mapped to Chinese, and colorDayOfWeek takes the
            // enum's own number, Sunday 0 to Saturday 6.
            string sDayOfWeek = tcal.GetDayOfWeek(dtime).ToString().Trim();
            if (sDayOfWeek == "Sunday") { sDayOfWeek = "星期日"; colorDayOfWeek = 0; }
            else if (sDayOfWeek == "Monday") { sDayOfWeek = "星期一"; colorDayOfWeek = 1; }
            else if (sDayOfWeek == "Tuesday") { sDayOfWeek = "星期二"; colorDayOfWeek = 2; }
            else if (sDayOfWeek == "Wednesday") { sDayOfWeek = "星期三"; colorDayOfWeek = 3; }
            else if (sDayOfWeek == "Thursday") { sDayOfWeek = "星期四"; colorDayOfWeek = 4; }
            else if (sDayOfWeek == "Friday") { sDayOfWeek = "星期五"; colorDayOfWeek = 5; }
            else if (sDayOfWeek == "Saturday") { sDayOfWeek = "星期六"; colorDayOfWeek = 6; }
            
            labDay.Text = String.Format("{0}年{1}月{2}日{3}", tcal.GetYear(dtime), tcal.GetMonth(dtime), tcal.GetDayOfMonth(dtime), sDayOfWeek);
            
            // Saturday is shown green, Sunday red, weekdays black.
            if (colorDayOfWeek == 6) { labDay.ForeColor = System.Drawing.Color.Green; }
            else if (colorDayOfWeek == 0) { labDay.ForeColor = System.Drawing.Color.Red; }
            else { labDay.ForeColor = System.Drawing.Color.Black; }
            
        }
        {   // 抬頭右側顯示天氣狀況
            // The weather label shows the cached title only when the value passed through
            // mf.ISDBNULLT has non-zero length.
            if ((mf.ISDBNULLT(this.Session["WCBstring"]).Length) > 0)
            {
                labWCB.Text = this.Session["WCBstring"].ToString();
            }
            else { labWCB.Text = ""; }
        }
    }
    protected void ASPxHyperLinkSMS_Load(object sender, EventArgs e)
    {
        ASPxHyperLink myHyperLink = sender as ASPxHyperLink;
        // Clicking the link calls the client-side OnPopUpSMS with the link's rendered ID so the
        // script can position or open the popup.
        myHyperLink.Attributes.Add("onclick", "OnPopUpSMS('" + myHyperLink.ClientID + "');");
    }

    protected void SMSFileUpload_Click(object sender, EventArgs e)
    {
        ASPxPopupControl ASPxPopupControlSMS = this.FindControl<ASPxPopupControl>("ASPxPopupControlSMS");
        FileUpload MyFileUploadSMS = FindControl<FileUpload>(ASPxPopupControlSMS, "FileUploadSMS");

        HttpBrowserCapabilities browser = Request.Browser;
        // Firefox and Chrome names go through Path.GetFileName, and other browsers use
        // FileUpload.FileName. Either way only a bare file name is kept.
        string BrowserType = browser.Browser;

        if (MyFileUploadSMS.HasFile)
        {
            // The name is appended directly to LINEPATH, so that setting must end with a path
            // separator.
            string MyFilePath = WebConfigurationManager.AppSettings["LINEPATH"];
            string MyFileUploadName = string.Empty;

            // The extension is lowercased before the check, so ".PNG" passes. Any other extension
            // stops here with an alert and nothing is saved.
            if (BrowserType.Equals("Firefox") || BrowserType.Equals("Chrome"))
                MyFileUploadName = Path.GetFileName(MyFileUploadSMS.PostedFile.FileName);
            else
                MyFileUploadName = MyFileUploadSMS.FileName;

            // 只存圖片檔，不存伺服器可執行的檔案
            if (!new[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp" }.Contains(Path.GetExtension(MyFileUploadName).ToLower()))
            { showAlert("請上傳圖片檔。"); return; }

            MyFileUploadSMS.SaveAs(MyFilePath + MyFileUploadName);

            ASPxTextBox myASPxTextBoxSMS = FindControl<ASPxTextBox>(ASPxPopupControlSMS, "ASPxTextBoxSMS");

            // SMSOK_Click later reads this file name to attach the image.
            myASPxTextBoxSMS.Text = MyFileUploadName;
            showAlert("上傳成功。");
        } else { showAlert("請先讀取檔案。"); }

    }

    protected void SMSOK_Click(object sender, EventArgs e)
    {
        mainfunc mf = new mainfunc();

        lineapi myapi = new lineapi();

        String myToken = String.Empty;
        using (NEWPMSEntities NEWPMS = new NEWPMSEntities())
        {
            try
            {
                // An empty memo ends the send with an alert before any database work.
                if (ASPxMemoSMS.Text.Length == 0) { showAlert("請輸入訊息。"); return; }

                string myTitle = string.Empty;
                // Only users whose Client_ID list contains this configured ID receive the message.
                string myClient_ID = WebConfigurationManager.AppSettings["SMSClientID"];
                LineNotify myLineNotify = new LineNotify();
                {
                    myLineNotify.access_token = "";
                    myLineNotify.authorize_code = "";
                    myLineNotify.Client_ID = myClient_ID;
                    myLineNotify.CREATE_ID = mf.ISDBNULLT(this.Session["LoginUserId"]);
                    myLineNotify.CREATE_DT = DateTime.Now;
                }
                List<string> myUserID = new List<string>();

                // 取SYS_userdat + LineNotify
                SYS_userdat mySYS_userdat = new SYS_userdat();
                {
                    mySYS_userdat.MsgId = "";
                    mySYS_userdat.USER_ID = "";
                    mySYS_userdat.USER_PASSWD = "";
                    mySYS_userdat.USER_NAME = "";
                    mySYS_userdat.USER_DEPT = "";
                    mySYS_userdat.USER_MEMO = "";
                    mySYS_userdat.USER_PREM = Convert.ToInt16(CONST_L1);
                    mySYS_userdat.CREATE_ID = "";
                    mySYS_userdat.CREATE_DT = DateTime.Now;
                    mySYS_userdat.NO_STORE = "";
                    mySYS_userdat.CANCEL = "";
                    mySYS_userdat.TEL1 = "";
                    mySYS_userdat.TEL2 = "";
                    mySYS_userdat.EMAIL = "";
                    mySYS_userdat.IMG = "";
                    mySYS_userdat.Client_ID = "";
                }
                // One SYS_userdat object is reused for every row, so its fields always hold the
                // current row.
                var myResult = from a in NEWPMS.SYS_userdat select a;
                foreach (var item in myResult)
                {
                    mySYS_userdat.MsgId = mf.ISDBNULLT(item.MsgId);
                    mySYS_userdat.USER_ID = mf.ISDBNULLT(item.USER_ID);
                    mySYS_userdat.USER_PASSWD = mf.ISDBNULLT(item.USER_PASSWD);
                    mySYS_userdat.USER_NAME = mf.ISDBNULLT(item.USER_NAME);
                    mySYS_userdat.USER_DEPT = mf.ISDBNULLT(item.USER_DEPT);
                    mySYS_userdat.USER_MEMO = mf.ISDBNULLT(item.USER_MEMO);
                    mySYS_userdat.USER_PREM = Convert.ToInt16(item.USER_PREM);
                    mySYS_userdat.CREATE_ID = mf.ISDBNULLT(item.CREATE_ID);
                    mySYS_userdat.CREATE_DT = Convert.ToDateTime(item.CREATE_DT);
                    mySYS_userdat.NO_STORE = mf.ISDBNULLT(item.NO_STORE);
                    mySYS_userdat.CANCEL = mf.ISDBNULLT(item.CANCEL);
                    mySYS_userdat.TEL1 = mf.ISDBNULLT(item.TEL1);
                    mySYS_userdat.TEL2 = mf.ISDBNULLT(item.TEL2);
                    mySYS_userdat.EMAIL = mf.ISDBNULLT(item.EMAIL);
                    mySYS_userdat.IMG = mf.ISDBNULLT(item.IMG);
                    mySYS_userdat.Client_ID = mf.ISDBNULLT(item.Client_ID);

                    // Client_ID is split on commas and each part must equal the configured ID
                    // exactly. For "A,B" and a configured "B", the user is added.
                    string[] Tokens = mySYS_userdat.Client_ID.Split(',');
                    foreach (string Token in Tokens)
                    {
                        if (Token.Equals(myLineNotify.Client_ID))
                        { myUserID.Add(mySYS_userdat.USER_ID); }
                    }
                    // The logged-in user's name becomes the sender line of the message.
                    if (mySYS_userdat.USER_ID.Equals(mf.ISDBNULLT(this.Session["LoginUserId"])))
                    { myTitle = mySYS_userdat.USER_NAME; }
                }
                
                // With no registered user the send stops with an alert.
                if (myUserID.Count == 0)
                { showAlert(string.Format("無通報註冊會員可發送(USERS={0})。", myUserID.Count)); return; }

                // 取 LineNotify
                List<string> myTokens = new List<string>();
                {
                    for (int i = 0; i < myUserID.Count; i++)
                    {
                        LineNotify LineNotify2 = new LineNotify();
                        {
                            LineNotify2.access_token = "";
                            LineNotify2.authorize_code = "";
                            LineNotify2.Client_ID = myLineNotify.Client_ID;
                            LineNotify2.CREATE_ID = myUserID[i];
                            LineNotify2.CREATE_DT = DateTime.Now;
                        }
                        // Every LineNotify row for the user and client ID adds its access token,
                        // so one user can contribute several tokens or none.
                        var myLineNotifyResult = from b in NEWPMS.LineNotify
                                                 where b.Client_ID == LineNotify2.Client_ID && b.CREATE_ID == LineNotify2.CREATE_ID
                                                 select b;
                        foreach (var item in myLineNotifyResult)
                        {
                            myLineNotify.access_token = mf.ISDBNULLT(item.access_token);
                            myLineNotify.authorize_code = mf.ISDBNULLT(item.authorize_code);
                            myLineNotify.Client_ID = mf.ISDBNULLT(item.Client_ID);
                            myLineNotify.CREATE_ID = mf.ISDBNULLT(item.CREATE_ID);
                            myLineNotify.CREATE_DT = Convert.ToDateTime(item.CREATE_DT);

                            myTokens.Add(myLineNotify.access_token);
                        }
                    }
                    // Registered users without any token row also stop the send.
                    if (myTokens.Count == 0)
                    { showAlert(string.Format("無通報註冊會員可發送(TOKENS={0})。", myTokens.Count)); return; }
                }

                // The branch store number is used first, and the headquarters lookup only when
                // that is empty.
                string xSTORE = mf.GetUserNO_STORE(this.Session["LoginUserId"].ToString());
                if (xSTORE.Length == 0) { xSTORE = mf.GetUserNO_STORE_HQ(this.Session["LoginUserId"].ToString()); }
                
                // 取門市名稱
                cPOS_NM_STORE mycPOS_NM_STORE = new cPOS_NM_STORE();
                {
                    mycPOS_NM_STORE.MsgId = "";
                    mycPOS_NM_STORE.NO_STORE = xSTORE;
                    mycPOS_NM_STORE.NM_STORE = "";
                    mycPOS_NM_STORE.KEY_TEXT = "";
                    // The store name in the message comes from the record returned here.
                    mycPOS_NM_STORE = mf.GetPOS_NM_STORE(mycPOS_NM_STORE);
                }
                string myNM_STORE = mycPOS_NM_STORE.NM_STORE;

                // 取訊息及傳送
                string message = string.Empty;
                {
                    // The message starts with a line break, then timestamp, sender and store
                    // lines, then the trimmed memo text.
                    message += Environment.NewLine;
                    message += string.Format("【意見反應】{0}", DateTime.Now) + Environment.NewLine;
                    message += string.Format("【反應人】{0}", myTitle) + Environment.NewLine;
                    message += string.Format("【反應門市】{0}", myNM_STORE) + Environment.NewLine;
                    message += ASPxMemoSMS.Text.Trim() + Environment.NewLine;
                } // 取訊息及傳送

                List<string> myNotification = new List<string>();
                int ErrCount = 0, RightCount = 0;
                // Each token gets its own send, so one failure does not stop the rest.
                for (int j = 0; j < myTokens.Count; j++)
                {
                    myToken = myTokens[j];
                    String RetStatus = string.Empty;
                    {
                        // 本機訊息帶入圖檔時

                        if ( ASPxTextBoxSMS.Text.Length > 0 )
                        {
                            string xPath = WebConfigurationManager.AppSettings["LINEURL"];
                            // A file name left by SMSFileUpload_Click makes every send include the
                            // image at LINEURL plus that name. Otherwise only text is sent.
                            RetStatus = myapi.NotificationImage(myToken, message, xPath + ASPxTextBoxSMS.Text);
                        }
                        else
                        {
                            RetStatus = myapi.Notification(myToken, message);
                        }
                        
                        // A non-empty status string from the api counts as success and an empty
                        // one as a failure.
                        if (RetStatus.Length > 0)
                        {
                            myNotification.Add(RetStatus);
                            RightCount++;
                        }
                        else { ErrCount++; }
                    }
                }
                // Both branches report the same success and failure counts.
                if (myNotification.Count == 0)
                {
                    String myErrMsg = string.Empty;
                    myErrMsg = string.Format("發送完成，成功 {0} 筆，失敗 {1} 筆。", RightCount, ErrCount);
                    showAlert(myErrMsg);
                }
                else
                {
                    String myRightMsg = string.Empty;
                    myRightMsg = string.Format("發送完成，成功 {0} 筆，失敗 {1} 筆。", RightCount, ErrCount);
                    showAlert(myRightMsg);
                }
            }
            catch (Exception ex1)
            {
                // Any exception during lookup or sending is shown in full in the alert, and sends
                // already made are not undone.
                showAlert(String.Format("發送失敗({0})。", ex1.ToString()));
            }
        }

    }

}
