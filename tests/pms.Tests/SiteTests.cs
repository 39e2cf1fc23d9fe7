/*
 * xUnit tests that drive the running site over HTTP. Each instance owns one HttpClient with a
 * cookie container, so a sign-in session carries across its later requests, and a new SiteTests
 * instance starts signed out. Post replays a page's hidden WebForms fields and form action with
 * extra field pairs. Assertions read master-page labels, alert scripts, and the LINE Notify log
 * file, which is read line by line as JSON objects.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

// 以 HTTP 測試 run.sh 啟動的網站 (nginx + fastcgi-mono-server4)
public class SiteTests
{
    /// <summary>
    /// Notification returns the last line containing the given text. Tests append a fresh GUID to
    /// their text so that line belongs to the current run.
    /// </summary>
    const string LineLog = "/tmp/pms-linenotify.log";

    /// <summary>
    /// Without the cookie container the session cookie from sign-in would be lost and later pages
    /// would load signed out.
    /// </summary>
    HttpClient myClient = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() })
    { BaseAddress = new Uri("http://127.0.0.1:8088/"), Timeout = TimeSpan.FromMinutes(3) };

    string Get(string url)
    {
        // Result blocks; a non-success status throws, wrapped in an AggregateException.
        return myClient.GetStringAsync(url).Result;
    }

    // 帶回頁面的隱藏欄位 (__VIEWSTATE 等) 及表單值 (名稱、值交替)，picture 不為 null 時一併上傳
    string Post(string html, string pictureName, params string[] fields)
    {
        MultipartFormDataContent myForm = new MultipartFormDataContent();
        // The pattern relies on WebForms rendering hidden inputs as type, name, id, value in that
        // order. Values are HTML-decoded before being sent back, so &amp; goes back as &.
        foreach (Match m in Regex.Matches(html, "type=\"hidden\" name=\"(\\w+)\" id=\"\\w+\" value=\"([^\"]*)\""))
        { myForm.Add(new StringContent(WebUtility.HtmlDecode(m.Groups[2].Value)), m.Groups[1].Value); }
        // Fields alternate name and value. An odd count makes fields[i + 1] run past the end and
        // throw.
        for (int i = 0; i < fields.Length; i += 2) { myForm.Add(new StringContent(fields[i + 1]), fields[i]); }
        // The file's content is the UTF-8 bytes of its own name, which lets the picture test
        // compare the served file with that name.
        if (pictureName != null) { myForm.Add(new ByteArrayContent(Encoding.UTF8.GetBytes(pictureName)), "ctl00$FileUploadSMS", pictureName); }
        string myAction = Regex.Match(html, "action=\"([^\"]*)\"").Groups[1].Value;
        // The action attribute is HTML-decoded, since query strings in it may hold &amp;.
        return myClient.PostAsync(WebUtility.HtmlDecode(myAction), myForm).Result.Content.ReadAsStringAsync().Result;
    }

    string SignIn(string user, string password = "pms1234")
    {
        // Including the button's name and value makes WebForms raise that button's click event on
        // postback.
        return Post(Get(""), null, "txtUSER_ID", user, "txtUSER_PASSWD", password, "btnLogin", "登入");
    }

    static string Label(string html, string id)
    {
        // Master-page controls render with the ctl00_ client-id prefix. Only the text before the
        // element's first '<' is captured.
        return Regex.Match(html, "id=\"ctl00_" + id + "\"[^>]*>([^<]*)<").Groups[1].Value;
    }

    static string Alert(string html)
    {
        // The non-greedy group stops at the first "');", so only the first alert on the page is
        // read.
        return Regex.Match(html, "alert\\('(.*?)'\\);").Groups[1].Value;
    }

    static JsonElement Notification(string text)
    {
        return JsonDocument.Parse(File.ReadAllLines(LineLog).Last(l => l.Contains(text))).RootElement;
    }

    [Fact]
    public void SignIn_ShowsHeader()
    {
        string myHtml = SignIn("S001");
        DateTime myNow = DateTime.Now;
        // For example, Saturday expects Green, Sunday Red, and every other day Black.
        string myColor = myNow.DayOfWeek == DayOfWeek.Saturday ? "Green" : myNow.DayOfWeek == DayOfWeek.Sunday ? "Red" : "Black";
        Assert.Matches("<title>\\s*門市管理系統\\s*</title>", myHtml);
        Assert.Equal("Copyright © pms 門市管理系統", Label(myHtml, "labCOPYRIGHT"));
        Assert.Equal("王小明", Label(myHtml, "labUser"));
        Assert.Equal("門市部", Label(myHtml, "labGroup"));
        Assert.Equal("台中公益店", Label(myHtml, "labHouse"));
        // The year is the Gregorian year minus 1911, so 2024 gives 113. The weekday character is
        // indexed by DayOfWeek, where Sunday is 0 and picks 日.
        Assert.Contains(string.Format("id=\"ctl00_labDay\" style=\"color:{0};\">{1}年{2}月{3}日星期{4}<", myColor,
            myNow.Year - 1911, myNow.Month, myNow.Day, "日一二三四五六"[(int)myNow.DayOfWeek]), myHtml);
    }

    [Fact]
    public void SignIn_WrongPassword_IsRefused()
    {
        string myHtml = SignIn("S001", "wrong");
        Assert.Contains("帳號或密碼錯誤。", myHtml);
        Assert.DoesNotContain("王小明", myHtml);
    }

    [Fact]
    public void Menu_AsSeeded()
    {
        string myHtml = SignIn("S001");
        // Items with no URL render as a bare anchor, because the menu adds href and title only
        // when they are non-empty.
        Assert.Contains("<a>010000門市作業</a>", myHtml);
        Assert.Contains("<a>020000總部作業</a>", myHtml);
        Assert.Contains("<a href=\"Default.aspx?Sel=Default.aspx\" title=\"Default.aspx\">首頁</a>", myHtml);
        // This checks that a disabled menu entry is not rendered at all.
        Assert.DoesNotContain("停用作業", myHtml);
    }

    [Fact]
    public void LocationLabel_FromSel()
    {
        SignIn("S001");
        Assert.Equal("首頁", Label(Get("Default.aspx?Sel=Default.aspx"), "labMap"));
        Assert.Equal("網站地圖", Label(Get("Default.aspx?Sel=SYS_sitemap.aspx"), "labMap"));
        // An unknown Sel value leaves the location label empty instead of failing.
        Assert.Equal("", Label(Get("Default.aspx?Sel=NoSuch.aspx"), "labMap"));
    }

    [Fact]
    public void Weather_OfStoreCity_ElseTaipei()
    {
        Assert.Equal("臺中市 晴 22-31°C", Label(SignIn("S001"), "labWCB"));
        // A separate instance gets its own cookie session, so the second user's sign-in is
        // independent of the first.
        Assert.Equal("臺北市 多雲時晴 24-29°C", Label(new SiteTests().SignIn("H001"), "labWCB"));
    }

    [Fact]
    public void Feedback_SendText_ToKnownTokens()
    {
        string myText = "冷氣故障 " + Guid.NewGuid();
        string myHtml = Post(SignIn("S001"), null, "ctl00$ASPxMemoSMS", myText, "ctl00$SMSOK", "發送");
        // The server must report one success and one failure, and the logged entry for this text
        // must carry the signed-in store user's token.
        Assert.Equal("發送完成，成功 1 筆，失敗 1 筆。", Alert(myHtml));
        JsonElement myNotification = Notification(myText);
        Assert.Equal("TOKEN-S001", myNotification.GetProperty("token").GetString());
        Assert.Contains("【反應人】王小明", myNotification.GetProperty("message").GetString());
        Assert.Contains("【反應門市】台中公益店", myNotification.GetProperty("message").GetString());
        Assert.Contains("<a>010000門市作業</a>", myHtml);

        // 總部人員無門市，帶總部門市名稱
        string myHQText = "總部 " + Guid.NewGuid();
        // The headquarters user signs in on a fresh instance so the store user's session cannot
        // leak in.
        SiteTests myHQ = new SiteTests();
        myHQ.Post(myHQ.SignIn("H001"), null, "ctl00$ASPxMemoSMS", myHQText, "ctl00$SMSOK", "發送");
        Assert.Contains("【反應門市】總公司", Notification(myHQText).GetProperty("message").GetString());
    }

    [Fact]
    public void Feedback_SendWithPicture()
    {
        string myPicture = Guid.NewGuid() + ".png";
        // Posting the upload button together with a file should store it and echo its name into
        // ASPxTextBoxSMS.
        string myHtml = Post(SignIn("S001"), myPicture, "ctl00$SMSFileUpload", "上傳");
        Assert.Equal("上傳成功。", Alert(myHtml));
        // This pattern expects the text box to render value before name.
        string myName = Regex.Match(myHtml, "value=\"([^\"]*)\" name=\"ctl00\\$ASPxTextBoxSMS\"").Groups[1].Value;
        Assert.Equal(myPicture, myName);

        // Posting from the upload response keeps the view state that holds the uploaded name.
        Post(myHtml, null, "ctl00$ASPxMemoSMS", myPicture, "ctl00$ASPxTextBoxSMS", myName, "ctl00$SMSOK", "發送");
        string myUrl = Notification(myPicture).GetProperty("imageFullsize").GetString();
        Assert.Equal("http://127.0.0.1:8088/line/" + myPicture, myUrl);
        // The served body equals the name because Post uploads the name's own bytes as the file.
        Assert.Equal(myPicture, Get(myUrl));
    }

    [Fact]
    public void Feedback_EmptyMessageOrNoPicture_Alerts()
    {
        string myHtml = SignIn("S001");
        // Each case posts from the same signed-in page, covering an empty message, an upload with
        // no file, and a file name that is not an image.
        Assert.Equal("請輸入訊息。", Alert(Post(myHtml, null, "ctl00$ASPxMemoSMS", "", "ctl00$SMSOK", "發送")));
        Assert.Equal("請先讀取檔案。", Alert(Post(myHtml, null, "ctl00$SMSFileUpload", "上傳")));
        Assert.Equal("請上傳圖片檔。", Alert(Post(myHtml, "notes.txt", "ctl00$SMSFileUpload", "上傳")));
    }
}
