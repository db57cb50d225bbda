<%@ Control Language="C#" %>
<p>There is nothing to maintain for this item.</p>
