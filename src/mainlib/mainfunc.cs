/*
 * Shared helpers for the pages: app-setting lookups, user-to-store lookups, and a weather query.
 * Store lookups chain together: GetUserNM_STORE resolves the user's store number and then fills in
 * the name through GetPOS_NM_STORE. GetUserID_OFFICE resolves the number the same way and then
 * reads the city. Each step opens its own context, and ISDBNULLT turns a missing row or a NULL
 * column into an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Configuration;
using System.Web.Script.Serialization;
using dblib;

namespace mainlib
{
    // 共用函式
    public class mainfunc
    {
        // null、DBNull 轉空字串
        public string ISDBNULLT(object obj)
        {
            // For example, null gives "", DBNull.Value gives "", and 5 gives "5".
            if (obj == null || obj == DBNull.Value) { return ""; }
            return obj.ToString();
        }

        // 網頁標題
        public string SetPageTitleName()
        {
            return WebConfigurationManager.AppSettings["PageTitleName"];
        }

        // 版權說明
        public string CopyRightLabel()
        {
            return WebConfigurationManager.AppSettings["CopyRightLabel"];
        }

        // 用戶所屬門市代號
        public string GetUserNO_STORE(string pUSER_ID)
        {
            using (NEWPMSEntities NEWPMS = new NEWPMSEntities())
            {
                // An unknown user and a NULL NO_STORE both come back as "".
                return ISDBNULLT((from a in NEWPMS.SYS_userdat where a.USER_ID == pUSER_ID select a.NO_STORE).FirstOrDefault());
            }
        }

        // 總部門市代號
        public string GetUserNO_STORE_HQ(string pUSER_ID)
        {
            return WebConfigurationManager.AppSettings["NO_STORE_HQ"];
        }

        // 用戶所屬門市名稱
        public string GetUserNM_STORE(string pUSER_ID)
        {
            cPOS_NM_STORE myStore = new cPOS_NM_STORE();
            myStore.NO_STORE = GetUserNO_STORE(pUSER_ID);
            // GetPOS_NM_STORE overwrites the name only when a store row matches, so presetting ""
            // makes an unmatched store give "" instead of null.
            myStore.NM_STORE = "";
            return GetPOS_NM_STORE(myStore).NM_STORE;
        }

        // 用戶所屬門市的城市
        public string GetUserID_OFFICE(string pUSER_ID)
        {
            // The store number is looked up in its own context before this one opens. With no
            // matching store row the city comes back as "".
            string myNO_STORE = GetUserNO_STORE(pUSER_ID);
            using (NEWPMSEntities NEWPMS = new NEWPMSEntities())
            {
                return ISDBNULLT((from s in NEWPMS.POS_NM_STORE where s.NO_STORE == myNO_STORE select s.ID_OFFICE).FirstOrDefault());
            }
        }

        // 依門市代號填入門市名稱
        public cPOS_NM_STORE GetPOS_NM_STORE(cPOS_NM_STORE pSTORE)
        {
            using (NEWPMSEntities NEWPMS = new NEWPMSEntities())
            {
                // This mutates and returns the caller's object. Only NM_STORE changes, and it
                // changes only on a match; NO_STORE and KEY_TEXT pass through as given.
                POS_NM_STORE myStore = (from s in NEWPMS.POS_NM_STORE where s.NO_STORE == pSTORE.NO_STORE select s).FirstOrDefault();
                if (myStore != null) { pSTORE.NM_STORE = ISDBNULLT(myStore.NM_STORE); }
            }
            return pSTORE;
        }

        // 查詢氣象局城市天氣 (JSON)，網址取自 CWBURL
        public List<WcfCWB> JsonSelectCWB(WcfCWB pWcfCWB)
        {
            JavaScriptSerializer mySerializer = new JavaScriptSerializer();
            using (WebClient myClient = new WebClient())
            {
                myClient.Encoding = Encoding.UTF8;
                myClient.Headers[HttpRequestHeader.ContentType] = "application/json";
                // UploadString posts the request object as a JSON body, and the response must be a
                // JSON array of WcfCWB. Unlike lineapi.Send, a WebException here is not caught and
                // reaches the caller.
                string myJson = myClient.UploadString(WebConfigurationManager.AppSettings["CWBURL"], mySerializer.Serialize(pWcfCWB));
                return mySerializer.Deserialize<List<WcfCWB>>(myJson);
            }
        }
    }

    // 主功能選單
    public class cSYS_menudat
    {
        public string MsgId { get; set; }
        public string MENU_ID { get; set; }
        public string MENU_URL { get; set; }
        public string MENU_TEXT { get; set; }
        public int MENU_LEVEL { get; set; }
        public int MENU_VOID { get; set; }
        public string MENU_KEY { get; set; }
        public string URL_KEY { get; set; }
    }

    // 城市天氣
    public class WcfCWB
    {
        /// <summary>
        /// One type serves both as the request sent to CWBURL and as each item of the response
        /// list.
        /// </summary>
        public string url { get; set; }
        public string area { get; set; }
        public string title { get; set; }
        public string link { get; set; }
        public string description { get; set; }
    }

    // 門市
    public class cPOS_NM_STORE
    {
        public string MsgId { get; set; }
        public string NO_STORE { get; set; }
        public string NM_STORE { get; set; }
        public string KEY_TEXT { get; set; }
    }
}
