<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Login.aspx.cs" Inherits="Login" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>登入</title>
</head>
<body>
    <form id="form1" runat="server">
        帳號 <asp:TextBox ID="txtUSER_ID" runat="server" />
        密碼 <asp:TextBox ID="txtUSER_PASSWD" runat="server" TextMode="Password" />
        <asp:Button ID="btnLogin" runat="server" Text="登入" OnClick="btnLogin_Click" />
        <asp:Label ID="labMsg" runat="server" />
    </form>
</body>
</html>
