/*
 * Sends LINE Notify messages by posting form fields, with the token as a Bearer header, to the URL
 * in the LINEAPI app setting. Both public methods build their field set and go through Send, which
 * turns an HTTP failure into an empty string.
 */
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Web.Configuration;

namespace mainlib
{
    // LINE Notify API，網址取自 LINEAPI
    public class lineapi
    {
        // 發送訊息
        public string Notification(string token, string message)
        {
            NameValueCollection myValues = new NameValueCollection();
            myValues.Add("message", message);
            return Send(token, myValues);
        }

        // 發送訊息及圖片網址
        public string NotificationImage(string token, string message, string imageUrl)
        {
            NameValueCollection myValues = new NameValueCollection();
            myValues.Add("message", message);
            myValues.Add("imageThumbnail", imageUrl);
            // The same URL is sent as both the thumbnail and the full-size image.
            myValues.Add("imageFullsize", imageUrl);
            return Send(token, myValues);
        }

        // 成功回傳回應內容，拒絕或錯誤回傳空字串
        private string Send(string token, NameValueCollection pValues)
        {
            try
            {
                using (WebClient myClient = new WebClient())
                {
                    myClient.Headers.Add("Authorization", "Bearer " + token);
                    // UploadValues posts form-urlencoded data. A non-success status or a network
                    // failure raises WebException, caught below. Other exceptions, such as a
                    // missing LINEAPI setting giving a null address, reach the caller.
                    return Encoding.UTF8.GetString(myClient.UploadValues(WebConfigurationManager.AppSettings["LINEAPI"], pValues));
                }
            }
            catch (WebException) { return ""; }
        }
    }
}
