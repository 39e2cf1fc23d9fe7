/*
 * Handles the login form's button click. It loads the user row whose USER_ID equals the typed
 * account and checks the typed password against that row's stored salted PBKDF2 hash. On a match
 * it puts the user's id, name and department into Session and redirects to Default.aspx; otherwise
 * the page shows an error message.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Web.UI.WebControls;
using dblib;

public partial class Login : System.Web.UI.Page
{
    protected TextBox txtUSER_ID;
    protected TextBox txtUSER_PASSWD;
    protected Label labMsg;

    // 檢查帳號密碼，登入資訊寫入 Session
    protected void btnLogin_Click(object sender, EventArgs e)
    {
        string myUSER_ID = txtUSER_ID.Text;
        string myUSER_PASSWD = txtUSER_PASSWD.Text;
        using (NEWPMSEntities NEWPMS = new NEWPMSEntities())
        {
            SYS_userdat myUser = (from a in NEWPMS.SYS_userdat
                                  where a.USER_ID == myUSER_ID
                                  select a).FirstOrDefault();
            // An unknown account and a wrong password give the same message, and Session is left
            // untouched.
            if (myUser == null || !CheckPasswd(myUSER_PASSWD, myUser.USER_PASSWD)) { labMsg.Text = "帳號或密碼錯誤。"; return; }

            this.Session["LoginUserId"] = myUser.USER_ID;
            this.Session["LoginUserName"] = myUser.USER_NAME;
            this.Session["LoginUserDept"] = myUser.USER_DEPT;
        }
        Response.Redirect("Default.aspx");
    }

    // 密碼與 USER_PASSWD (base64 的 salt + PBKDF2 雜湊) 比對
    private static bool CheckPasswd(string myPasswd, string myStored)
    {
        // The stored value must be valid Base64 and longer than 16 bytes. For example, 48 decoded
        // bytes split into a 16-byte salt and a 32-byte hash, so 32 bytes are derived with 10000
        // iterations and compared with the last 32.
        byte[] myBytes = Convert.FromBase64String(myStored);
        byte[] myHash = new Rfc2898DeriveBytes(myPasswd, myBytes.Take(16).ToArray(), 10000).GetBytes(myBytes.Length - 16);
        return myHash.SequenceEqual(myBytes.Skip(16));
    }
}
