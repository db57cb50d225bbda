<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" Title="Occupancy Types" %>
<!-- #include file="ProjFilterCodePopup.inc" -->
