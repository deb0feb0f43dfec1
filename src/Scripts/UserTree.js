// Fills the page's option fields with the condition on the groups and users checked in the user tree,
// in the form that the procedures join: " AND (CI.GroupNum IN (..) OR CI.UserNum IN (..))". Each node
// of the tree carries its value "Param1:Param2:IsGroup" as its title; the top node (1000) means all.
function OnTreeClick(event) {
    var target = event.target || event.srcElement;
    if (!target || target.type !== "checkbox") return;
    var groups = [], users = [];
    var boxes = (event.currentTarget || document).querySelectorAll("input[type=checkbox]");
    for (var i = 0; i < boxes.length; i++) {
        if (!boxes[i].checked || !boxes[i].title) continue;
        var value = boxes[i].title.split(":");
        var number = parseInt(value[0], 10);
        if (isNaN(number) || number === 1000) continue;
        (value[2] === "1" ? groups : users).push(number);
    }
    var parts = [];
    if (groups.length) parts.push("CI.GroupNum IN (" + groups.join(",") + ")");
    if (users.length) parts.push("CI.UserNum IN (" + users.join(",") + ")");
    var condition = parts.length ? " AND (" + parts.join(" OR ") + ")" : "";
    var fields = document.querySelectorAll("input[id$='hdnOptionExt'], input[id$='OptionString']");
    for (var j = 0; j < fields.length; j++) fields[j].value = condition;
}
