<%@ Control Language="C#" %>
<p>There is nothing to set for this item.</p>
