<%@ Control Language="C#" %>
<p>This group shows all codes: it has no list of its own.</p>
