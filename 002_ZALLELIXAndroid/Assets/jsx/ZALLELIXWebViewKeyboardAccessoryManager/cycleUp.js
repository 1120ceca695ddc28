(function () {
  var inputs = Array.prototype.filter.call(
    document.querySelectorAll('input:not([type=hidden]):not([disabled]), textarea:not([disabled]), select:not([disabled]), [contenteditable=true]'),
    function (e) { return e.offsetWidth > 0 || e.offsetHeight > 0; });
  var index = inputs.indexOf(document.activeElement);
  if (index < 0 || inputs.length === 0) return false;
  var next = inputs[(index + -1 + inputs.length) % inputs.length];
  next.focus();
  return true;
})();
