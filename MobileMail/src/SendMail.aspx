<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SendMail.aspx.cs" Inherits="SendMail" %>

<!DOCTYPE HTML>
<html lang="ja">
<head id="Head1" runat="server">
<meta charset="UTF-8" />
<meta name="viewport" content="width=device-width, user-scalable=no, initial-scale=1, maximum-scale=1" />
<meta name="format-detection" content="telephone=no" />
<title>メール送信</title>
<link rel="stylesheet" href="css/base.css" />
<script type="text/javascript" src="js/main.js"></script>
</head>
<body>
<form id="fm" method="post" action="">
<!-- ヘッダー -->
<asp:Literal ID="LiteralHeader" runat="server"></asp:Literal>

<!-- エラー -->
<asp:Literal ID="LiteralError" runat="server"></asp:Literal>

<!-- アーカイブ -->
<asp:Literal ID="LiteralArchive" runat="server"></asp:Literal>
        
        
<!-- コマンド -->
<asp:Literal ID="LiteralCommand" runat="server"></asp:Literal>

<!-- フッター -->
<asp:Literal ID="LiteralFooter" runat="server"></asp:Literal>

<input name="upd" type="hidden" value="1" />
<input name="cmd" type="hidden" />
<input name="trg" type="hidden" />
</form>
</body>
</html>
