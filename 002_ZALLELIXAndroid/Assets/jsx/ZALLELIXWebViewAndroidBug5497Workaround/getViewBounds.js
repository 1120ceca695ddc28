(function () {
  var e = document.activeElement;
  if (!e || e === document.body || !e.getBoundingClientRect) return 0;
  return e.getBoundingClientRect().bottom;
})();
