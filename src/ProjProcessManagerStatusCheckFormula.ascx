<%@ Control Language="C#" %>
<p>The check formula decides whether the application may leave the milestone.</p>
