// 页面通过 IJSRuntime 调用的函数

// 首页左上角隐藏的员工入口：点击后进入注册/登录（StartPage.GoToSettingPageStatic）
window.initLoginEntrance = function () {
    var el = document.getElementById('login-entrance');
    if (el && !el.dataset.bound) {
        el.dataset.bound = '1';
        el.addEventListener('click', function () {
            DotNet.invokeMethodAsync('DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor', 'GoToSettingPageStatic');
        });
    }
};

// 列表滚动到底部（购物车新增商品后）
window.scrollBottom = function (id) {
    var el = document.getElementById(id);
    if (el) {
        el.scrollTop = el.scrollHeight;
    }
};

// 当前选中的文本（输入框内的选中部分或页面选中的文本）
window.getSelectionText = function () {
    var el = document.activeElement;
    if (el && (el.tagName === 'INPUT' || el.tagName === 'TEXTAREA') && typeof el.selectionStart === 'number') {
        return el.value.substring(el.selectionStart, el.selectionEnd);
    }
    return window.getSelection ? window.getSelection().toString() : '';
};
