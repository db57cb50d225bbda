<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" Title="Work Types" %>
<!-- #include file="ProjFilterCodePopup.inc" -->
