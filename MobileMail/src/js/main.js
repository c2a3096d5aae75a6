// Client side of the pages: every page's form is "fm", with hidden "upd" (1) and "cmd".
function fm() { return document.forms["fm"]; }

function submitTo(url, cmd) {
    var f = fm();
    f.cmd.value = cmd;
    if (url) f.action = url;
    f.submit();
}

function onAct(url, cmd) { submitTo(url, cmd); }

function onLogin() { submitTo(null, 1); }

function hasChecked() {
    var c = fm().elements["c"];
    if (!c) return false;
    if (c.length === undefined) return c.checked;
    for (var i = 0; i < c.length; i++) if (c[i].checked) return true;
    return false;
}

function onMailDelete(url) {
    if (!hasChecked()) { alert("メールを選択してください。"); return; }
    if (confirm("選択したメールを削除しますか？")) submitTo(url, 5);
}

function onRead(url) {
    if (!hasChecked()) { alert("メールを選択してください。"); return; }
    submitTo(url, 8);
}

function onUnread(url) {
    if (!hasChecked()) { alert("メールを選択してください。"); return; }
    submitTo(url, 9);
}

function onFindRecip(url, n) {
    fm().trg.value = n;
    submitTo(url, "");
}

function onRecipS(n) {
    var f = fm();
    var field = f.elements[["to", "cc", "bcc"][parseInt(f.trg.value, 10) - 1]];
    var span = document.getElementById("v" + n);
    field.value = field.value + (span.textContent || span.innerText) + "; ";
    f.action = "SendMail.aspx" + f.hp.value;
    f.submit();
}

function onTaskStatusSelected() {
    var f = fm();
    if (f.DDState.value == "2") f.TextProgress.value = 100;
    else if (f.DDState.value == "0") f.TextProgress.value = 0;
}

function onTaskProgChanged() {
    var f = fm();
    var v = parseInt(f.TextProgress.value, 10);
    if (v == 100) f.DDState.value = 2;
    else if (v == 0) f.DDState.value = 0;
    else if (v > 0 && v < 100) f.DDState.value = 1;
}
