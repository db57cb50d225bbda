<%@ Control Language="C#" %>
<p>The application must hold the contractor licences its licence groups require.</p>
