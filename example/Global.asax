<%@ Application Inherits="Example.Global" %>
