// Global functions the components call through IJSRuntime.

// Tables: keeps the header row visible while the body scrolls (m-table-inner is the scroll box).
window.initTable = function () {
    document.querySelectorAll('.m-table-inner').forEach(function (inner) {
        inner.scrollTop = 0;
        inner.querySelectorAll('thead th').forEach(function (th) {
            th.style.position = 'sticky';
            th.style.top = '0';
        });
    });
};

// Inputs get no system soft keyboard: the screens bring their own keypads.
window.registerKeyboardNoFocus = function () {
    if (window.__keyboardNoFocus) return;
    window.__keyboardNoFocus = true;
    document.addEventListener('focusin', function (e) {
        var el = e.target;
        if (el && (el.tagName === 'INPUT' || el.tagName === 'TEXTAREA') && !el.hasAttribute('inputmode')) {
            el.setAttribute('inputmode', 'none');
        }
    });
    // A tap on a keypad key leaves the focus in the input, where the key it sends is typed.
    document.addEventListener('mousedown', function (e) {
        if (e.target.closest && e.target.closest('.keyborard')) e.preventDefault();
    });
};

function pad(n) { return (n < 10 ? '0' : '') + n; }

// Date ("date") or date-time ("datetime") picker for a text input with the given id. The picked value
// is written back as "yyyy-MM-dd[ HH:mm:ss]" and a change event tells Blazor.
window.renderDateTime = function (elementId, mode) {
    var input = document.getElementById(elementId);
    if (!input || input.__picker) return;
    var picker = document.createElement('input');
    picker.type = mode === 'date' ? 'date' : 'datetime-local';
    if (picker.type === 'datetime-local') picker.step = 1;
    picker.style.cssText = 'position:absolute;opacity:0;width:0;height:0;pointer-events:none;';
    input.parentNode.insertBefore(picker, input.nextSibling);
    input.__picker = picker;
    input.setAttribute('readonly', 'readonly');
    input.addEventListener('click', function () {
        if (input.disabled) return;
        var v = (input.value || '').trim();
        picker.value = mode === 'date' ? v.substring(0, 10) : v.replace(' ', 'T');
        if (picker.showPicker) picker.showPicker(); else picker.focus();
    });
    picker.addEventListener('change', function () {
        if (!picker.value) return;
        var d = new Date(picker.value);
        var text = d.getFullYear() + '-' + pad(d.getMonth() + 1) + '-' + pad(d.getDate());
        if (mode !== 'date') text += ' ' + pad(d.getHours()) + ':' + pad(d.getMinutes()) + ':' + pad(d.getSeconds());
        input.value = text;
        input.dispatchEvent(new Event('change', { bubbles: true }));
    });
};

// Heights in px of the rows of a cart list, in order.
window.getCartItemHeights = function (containerId) {
    var container = document.getElementById(containerId);
    if (!container) return [];
    return Array.prototype.map.call(container.children, function (c) { return Math.round(c.offsetHeight); });
};

window.setterScrollTop = function (elementId, scrollTop) {
    var el = document.getElementById(elementId);
    if (el) el.scrollTop = parseInt(scrollTop, 10) || 0;
};

// Text selected in the focused input (or on the page); empty when nothing is selected.
window.getRangeText = function () {
    var el = document.activeElement;
    if (el && (el.tagName === 'INPUT' || el.tagName === 'TEXTAREA') && typeof el.selectionStart === 'number') {
        try { return el.value.substring(el.selectionStart, el.selectionEnd); } catch (e) { }
    }
    return window.getSelection ? window.getSelection().toString() : '';
};

// How many function keys fit in the cashier's shortcut column (two per row).
window.getShortcutMaxCount = function () {
    var rem = parseFloat(getComputedStyle(document.documentElement).fontSize) || 16;
    var rows = Math.floor((window.innerHeight - 9 * rem) / (4.25 * rem));
    return Math.max(2, rows) * 2;
};

// Analog clock of the lock screen: turns the hour, min and sec hands inside the element.
window.initClock = function (elementId) {
    var clock = document.getElementById(elementId);
    if (!clock) return;
    function tick() {
        if (!document.body.contains(clock)) { clearInterval(timer); return; }
        var d = new Date();
        var s = d.getSeconds(), m = d.getMinutes() + s / 60, h = (d.getHours() % 12) + m / 60;
        var set = function (cls, deg) { var hand = clock.querySelector('.' + cls); if (hand) hand.style.transform = 'rotate(' + deg + 'deg)'; };
        set('hour', h * 30); set('min', m * 6); set('sec', s * 6);
    }
    var timer = setInterval(tick, 1000);
    tick();
};

// On-screen keyboard: pressing a key must not take the focus away from the input being typed in.
window.initVirtualKeyboard = function (elementId) {
    var keyboard = document.getElementById(elementId);
    if (!keyboard || keyboard.__init) return;
    keyboard.__init = true;
    keyboard.addEventListener('mousedown', function (e) { e.preventDefault(); });
    keyboard.addEventListener('touchstart', function (e) { if (e.cancelable) e.preventDefault(); e.target.click(); }, { passive: false });
};
