(function () {
  var e = document.activeElement;
  return (e && e.getAttribute && e.getAttribute('data-keyboard-option')) || '';
})();
