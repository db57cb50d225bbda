<%@ Control Language="C#" %>
<h3>Application Types</h3>
<p>Open an application type's activities, fees or milestones in the tree to maintain them here.</p>
