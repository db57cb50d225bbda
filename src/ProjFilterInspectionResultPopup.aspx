<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" Title="Inspection Results" %>
<!-- #include file="ProjFilterCodePopup.inc" -->
