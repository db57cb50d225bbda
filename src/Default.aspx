<%@ Page Language="C#" %>
<html>
<head><title>Welririx CDR Project</title></head>
<body>
<h1>Project</h1>
<h2>Views</h2>
<ul>
	<li><a href="ProjApplicationTypeData.aspx">Application Type</a></li>
	<li><a href="ProjContractorLicenseGroup.aspx">Required Licenses</a></li>
	<li><a href="ProjContractorLicenseGroupAddOn.aspx">Required Licenses (add-on)</a></li>
	<li><a href="ProjApplicationEditDetails.aspx">Application Details</a></li>
	<li><a href="ProjApplicationEditDetailsAddOn.aspx">Application Details (add-on)</a></li>
	<li><a href="Applet.aspx?view=ProjStatusCodePopup.ascx">Status Code Search</a></li>
</ul>
</body>
</html>
