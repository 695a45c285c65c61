<%@ Page Language="C#" %>
public class <%= Cache["Table"] %>
{
<% foreach (string column in (string[])Cache["Columns"]) { %>    public object <%= column %>;
<% } %>}
