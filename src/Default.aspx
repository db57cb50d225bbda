<%@ Page Language="C#" %>
<html>
<head><title>Welririx CDR Project</title></head>
<body>
<h1>Project</h1>
<h2>Menu</h2>
<ul>
	<li><a href="Applet.aspx?open=Welririx.CDR.Project.ProjProcessManagerApplet">Project Process Manager</a></li>
	<li><a href="Applet.aspx?open=Welririx.CDR.Project.ProjStatusCodeApplet">Project Status Codes</a></li>
	<li><a href="Applet.aspx?open=Welririx.CDR.Project.ProjFilterCodeTypeManagerApplet">Filter Code Type Manager</a></li>
</ul>
<h2>Popups other modules open</h2>
<ul>
	<li><a href="Applet.aspx?open=Welririx.CDR.Project.ProjStatusCodePopupApplet&amp;args=true,2">Status codes of application type BLDG</a></li>
	<li><a href="Applet.aspx?open=Welririx.CDR.Project.ProjApplicationDetailsPopupApplet">Application detail types (all with a page)</a></li>
	<li><a href="Applet.aspx?open=Welririx.CDR.Project.ProjApplicationDetailsPopupApplet&amp;args=2">Application detail types of BLDG</a></li>
	<li><a href="Applet.aspx?open=Welririx.CDR.Project.ProjApplicationDetailsPopupApplet&amp;args=2,ISSUED,true">Application detail types of BLDG a user may add at status ISSUED</a></li>
	<li><a href="Applet.aspx?open=Welririx.CDR.Project.ProjFilterCodePopupApplet&amp;args=WorkType,BLDG,">Work types of application type BLDG</a></li>
	<li><a href="Applet.aspx?open=Welririx.CDR.Project.ProjFilterCodePopupApplet&amp;args=WorkType,ELEC,">Work types of application type ELEC (a group shows all)</a></li>
	<li><a href="Applet.aspx?open=Welririx.CDR.Project.ProjFilterCodePopupApplet&amp;args=BLDG,NEW,R">Occupancy types of BLDG work type NEW, from code R</a></li>
	<li><a href="Applet.aspx?open=Welririx.CDR.Project.ProjFilterCodePopupApplet&amp;args=OccupantLoadType,BLDG,">Occupancy types for the occupant load of application type BLDG</a></li>
	<li><a href="Applet.aspx?open=Welririx.CDR.Project.ProjFilterCodePopupApplet&amp;args=InspectionResult,2,">Inspection results of inspection type FOOTING</a></li>
	<li><a href="Applet.aspx?open=Welririx.CDR.Project.ProjFilterCodePopupApplet&amp;args=ReviewResult,2,">Review results of review type PLANCHK</a></li>
</ul>
</body>
</html>
