<%@ Control Language="C#" %>
<p>Choose the type of the check and show its settings.</p>
