<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="EditTask.aspx.cs" Inherits="EditTask" %>

<!DOCTYPE HTML>
<html lang="ja">
<head id="Head1" runat="server">
<meta charset="UTF-8" />
<meta name="viewport" content="width=device-width, user-scalable=no, initial-scale=1, maximum-scale=1" />
<meta name="format-detection" content="telephone=no" />
<title>仕事編集</title>
<link rel="stylesheet" href="css/base.css" />
<script type="text/javascript" src="js/main.js"></script>
</head>
<body>
<form id="fm" method="post" action="">
<!-- ヘッダー -->
<asp:Literal ID="LiteralHeader" runat="server" />

<!-- エラー -->
<asp:Literal ID="LiteralError" runat="server" />

<!-- アーカイブ -->
<asp:Literal ID="LiteralArchive" runat="server" />

<!-- コマンド -->
<asp:Literal ID="LiteralCommand" runat="server" />

<!-- フッター -->
<asp:Literal ID="LiteralFooter" runat="server" />

<input name="upd" type="hidden" value="1" />
<input name="cmd" type="hidden" />
</form>
</body>
</html>
