<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Error.aspx.cs" Inherits="Error" %>

<!DOCTYPE HTML>
<html lang="ja">
<head id="Head1" runat="server">
<meta charset="UTF-8" />
<meta name="viewport" content="width=device-width, user-scalable=no, initial-scale=1, maximum-scale=1" />
<meta name="format-detection" content="telephone=no" />
<title>エラー</title>
<link rel="stylesheet" href="css/base.css" />
<script type="text/javascript" src="js/main.js"></script>
</head>
<body>
<!-- エラー -->
<asp:Literal ID="LiteralError" runat="server" />

<!-- ヘッダー -->
<asp:Literal ID="LiteralHeader" runat="server" />

<!-- アーカイブ -->
<asp:Literal ID="LiteralArchive" runat="server" />

<!-- コマンド -->
<asp:Literal ID="LiteralCommand" runat="server" />

<!-- フッター -->
<asp:Literal ID="LiteralFooter" runat="server" />

</body>
</html>
