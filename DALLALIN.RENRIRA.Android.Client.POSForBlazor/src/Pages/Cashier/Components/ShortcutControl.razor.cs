/*
 * Builds the list of shortcut buttons the cashier panel shows. On initialization it asks the
 * page's JavaScript for the maximum shortcut count, then InitUI reads the modules and single-group
 * hook keys from BusinessDataCache and calls BuilderShortcutItemPanel. That method takes the
 * fixemain modules, sorts them by OrderNo, inserts a "更多" entry when they overflow, gives each one
 * a display alias with any hook key text appended, and refills showShortcutItem before
 * re-rendering. InitUI can be called again later to rebuild the panel from the cache.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.JSInterop;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier.Components
{
    /// <summary>
    /// 显示快捷键
    /// </summary>
    public partial class ShortcutControl
    {
        /// <summary>
        /// 按键
        /// </summary>
        [Parameter]
        public EventCallback<Module> OnMouseDown { get; set; }

        private List<Module> _dataSource = new();

        public List<HookKeyItem> _hookKeyDataSource = new();

        public List<Module> showShortcutItem = new();

        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        protected override async Task OnInitializedAsync()
        {
            // This must finish before InitUI runs, because the panel cut-off and the insert
            // positions below read ShortcutMaxCount.
            BusinessConsts.ShortcutMaxCount = await JSRuntime.InvokeAsync<int>("getShortcutMaxCount");

            InitUI();

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        public void InitUI()
        {
            _dataSource = BusinessDataCache.Cache.Modules;
            // Only hook keys in the single group are matched to modules later; keys in other
            // groups never add text to an alias.
            _hookKeyDataSource = BusinessDataCache.Cache.HookKeyItems.Where(x => x.Group == HookKeyGroupEnum.single.ToString()).ToList();

            if (_dataSource == null)
            {
                _dataSource = new List<Module>();
            }

            BuilderShortcutItemPanel();

        }

        /// <summary>
        /// 加载面板区域
        /// </summary>
        private async void BuilderShortcutItemPanel()
        {
            if (_dataSource == null)
            {
                return;
            }

            // Clearing first makes each rebuild replace the visible items instead of appending to
            // them.
            showShortcutItem.Clear();

            int viewIndex = 0;

            // The loop below changes Alias in place and appends hook key text to it, so it edits
            // the list DeepCloneByEmit returns rather than the cached list.
            var _clonedataSource = ObjectCopyUtil.DeepCloneByEmit(_dataSource);
            var fixeddataSource = _clonedataSource.FindAll(x => x.Area == ModuleArea.fixemain.ToString());
            fixeddataSource.Sort((x, y) => x.OrderNo.CompareTo(y.OrderNo));

            // Worked case: with a maximum of 8 and 10 fixed modules, "更多" goes to index 7 and the
            // shortcutcls module to index 8. The loop then shows 9 items: the first 7 modules,
            // "更多" and the shortcutcls entry.
            if (fixeddataSource.Count > BusinessConsts.ShortcutMaxCount)
            {
                var moduleEntity = BuildNewModule(ModuleKeyCode.更多, "更多", null, null, BusinessConsts.ShortcutMaxCount);
                fixeddataSource.Insert(BusinessConsts.ShortcutMaxCount - 1, moduleEntity);
                // Find returns null when no module has the shortcutcls area; then nothing is inserted.
                var shortcutClsEntity = _clonedataSource.Find(x => x.Area == ModuleArea.shortcutcls.ToString());
                if (shortcutClsEntity != null)
                    fixeddataSource.Insert(BusinessConsts.ShortcutMaxCount, shortcutClsEntity);
            }

            foreach (var entity in fixeddataSource)
            {
                viewIndex++;

                // Allows ShortcutMaxCount + 1 items, which leaves room for the extra entries
                // inserted above. With no overflow there are at most ShortcutMaxCount items, so
                // the break is never reached.
                if (viewIndex > BusinessConsts.ShortcutMaxCount + 1)
                {
                    break;
                }

                switch (entity.KeyCode)
                {
                    case "数量加":
                        // An empty alias or the plus sign keeps the plus sign, and any other alias
                        // is replaced by Name. The minus case below follows the same rule.
                        entity.Alias = string.IsNullOrEmpty(entity.Alias) || "➕".Equals(entity.Alias) ? "➕" : entity.Name;
                        break;

                    case "数量减":
                        entity.Alias = string.IsNullOrEmpty(entity.Alias) || "➖".Equals(entity.Alias) ? "➖" : entity.Name;
                        break;

                    default:
                        entity.Alias = string.IsNullOrEmpty(entity.Alias) ? entity.Name : entity.Alias;
                        break;
                }

                // The first hook key bound to this module's KeyCode has its KeyCode appended to
                // the alias, so the button also shows its key.
                var hookKeyEntity = _hookKeyDataSource.Find(x => x.Module.Equals(entity.KeyCode));
                if (hookKeyEntity != null)
                {
                    entity.Alias += hookKeyEntity.KeyCode;
                }

                this.showShortcutItem.Add(entity);
            }
            await InvokeAsync(this.StateHasChanged);
        }

        /// <summary>
        /// Builds a module that is not in the cache. It gets a fresh SnowFlakeUtil id, the enum
        /// name as KeyCode and Name, the alias or else the enum name, fixed colors, the default
        /// font and Enable set to 1.
        /// </summary>
        private Module BuildNewModule(ModuleKeyCode keycode, string alias, string keyData, string permissionCode, int orderNo)
        {
            var module = new Module()
            {
                Id = SnowFlakeUtil.GetId().ToString(),
                KeyCode = keycode.ToString(),
                Name = keycode.ToString(),
                Alias = string.IsNullOrEmpty(alias) ? keycode.ToString() : alias,//默认显示快捷键
                               PermissionCode = permissionCode,//权限
                KeyData = keyData,
                Shortcut = string.Empty,
                OrderNo = orderNo,
                Color1 = System.Drawing.ColorTranslator.ToHtml(System.Drawing.Color.White),
                Color2 = System.Drawing.ColorTranslator.ToHtml(System.Drawing.Color.White),
                Color3 = "#00BAB4",
                Color4 = "#00BAB4",
                FontSize = ModuleFont.Default.ToString(),
                Enable = 1,
                Icon = string.Empty
            };
            return module;
        }
    }
}
