<%@ Page Language="C#" MasterPageFile="~/mainpage.master" %>
