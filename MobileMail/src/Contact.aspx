<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Contact.aspx.cs" Inherits="Contact" %>

<!DOCTYPE HTML>
<html lang="ja">
<head id="Head1" runat="server">
<meta charset="UTF-8" />
<meta name="viewport" content="width=device-width, user-scalable=no, initial-scale=1, maximum-scale=1" />
<meta name="format-detection" content="telephone=no" />
<meta name="apple-mobile-web-app-capable" content="yes" />
<title>連絡先詳細</title>
<link rel="stylesheet" href="css/base.css" />
<script type="text/javascript" src="js/main.js"></script>
</head>
<body>
<form id="fm" method="post" action="Appnt.aspx">
<!-- ヘッダー -->
<asp:Literal ID="LiteralHeader" runat="server" />

<!-- ナビゲーター -->
<asp:Literal ID="LiteralNavigator" runat="server" />
        
<!-- アーカイブ -->
<asp:Literal ID="LiteralArchive" runat="server" />

<!-- コマンド -->
<asp:Literal ID="LiteralCommand" runat="server" />

<!-- フッター -->
<asp:Literal ID="LiteralFooter" runat="server" />
<input name="upd" type="hidden" value="1">
<input name="cmd" type="hidden">
</form>
</body>
</html>
