<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" Title="Review Results" %>
<!-- #include file="ProjFilterCodePopup.inc" -->
