/*
 * Lets the user attach preparation options ("makes") and free-text notes to one order item by
 * editing that item's Flavors list in place. OnInitializedAsync loads categories and makes from
 * BusinessDataCache.Cache and puts a catch-all category with an empty Id at the front.
 * BuildRenderTree draws three lists from the dialog's fields: the categories, the makes filtered
 * by the selected category, and the flavors already on the item. Clicks and shortcut keys change
 * those fields or OrderItem.Flavors and re-render. Submit passes the same OrderItem to
 * OnAcceptClick and then closes the dialog.
 */
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Model;
using BootstrapBlazor.Components;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Cashier
{
    /// <summary>
    /// Dialog component with a hand-written render tree; each element gets the CssScope attribute
    /// so that the scoped stylesheet's selectors match it.
    /// </summary>
    public class SelectMakeDialog : BaseDialog<DialogResult>
    {
        #region 参数

        /// <summary>
        /// 选中后回调
        /// </summary>
        [Parameter]
        public EventCallback<TransparentEventArgs> OnAcceptClick { get; set; }

        /// <summary>
        /// 订单菜品
        /// </summary>
        [Parameter]
        public OrderItem OrderItem { get; set; } = null!;

        #endregion

        #region 界面

        /// <summary>
        /// 样式隔离属性
        /// </summary>
        private const string CssScope = "b-da4k46375d";

        /// <summary>
        /// Sequence numbers are fixed per source position and are reused on every loop pass, which
        /// Blazor's diffing expects, so they must not be computed or renumbered per item.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-content");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "dialog-main");
            builder.AddAttribute(5, CssScope);

            //类别列表
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "category-list");
            builder.AddAttribute(8, CssScope);
            if (!categoryList.IsNullOrEmpty())
            {
                foreach (var category in categoryList)
                {
                    builder.OpenElement(9, "div");
                    // The catch-all entry has an empty Id and selectedCategoryId starts empty, so
                    // that entry is the one highlighted when the dialog first opens.
                    builder.AddAttribute(10, "class", "category-item " + (category.Id == selectedCategoryId ? "selected" : ""));
                    builder.AddAttribute(11, "style", "background-color:" + category.Color + ";");
                    // A C# foreach variable is fresh on each pass, so each lambda keeps its own
                    // category.
                    builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSelectCategory(category)));
                    builder.AddAttribute(13, CssScope);
                    builder.AddContent(14, category.Name);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            //做法列表
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "make-list");
            builder.AddAttribute(18, CssScope);
            // currentMakeList is either the full makes list or the subset built by
            // OnSelectCategory.
            if (!currentMakeList.IsNullOrEmpty())
            {
                foreach (var make in currentMakeList)
                {
                    builder.OpenElement(19, "div");
                    builder.AddAttribute(20, "class", "make-item");
                    builder.AddAttribute(21, "style", "background-color:" + make.Color + ";");
                    builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSelectMake(make)));
                    builder.AddAttribute(23, CssScope);
                    builder.OpenElement(24, "div");
                    builder.AddAttribute(25, CssScope);
                    builder.AddContent(26, make.Description);
                    builder.CloseElement();
                    // The surcharge line appears only for a positive AddPrice, written with two
                    // decimals through ToFixed(2).
                    if (make.AddPrice > 0)
                    {
                        builder.OpenElement(27, "div");
                        builder.AddAttribute(28, CssScope);
                        builder.AddContent(29, make.AddPrice.ToFixed(2));
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            builder.OpenComponent<Divider>(31);
            builder.AddAttribute(32, "Text", "已选做法，点击删除");
            builder.CloseComponent();

            //已选做法
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "selected-make-list");
            builder.AddAttribute(36, CssScope);
            if (!OrderItem.Flavors.IsNullOrEmpty())
            {
                foreach (var item in OrderItem.Flavors)
                {
                    var text = item.Name;
                    // A quantity above one is appended to the name, so a flavor "A" with Quantity
                    // 3 shows as "A×3".
                    if (item.Quantity > 1)
                    {
                        text = $"{item.Name}×{item.Quantity}";
                    }
                    builder.OpenElement(37, "div");
                    builder.AddAttribute(38, "class", "selected-make-item");
                    // Clicking an already selected entry removes that exact FlavorItem from the
                    // order item.
                    builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnRemoveSelect(item)));
                    builder.AddAttribute(40, CssScope);
                    builder.OpenElement(41, "div");
                    builder.AddAttribute(42, CssScope);
                    builder.AddContent(43, text);
                    builder.CloseElement();
                    if (item.Price > 0)
                    {
                        builder.OpenElement(44, "div");
                        builder.AddAttribute(45, CssScope);
                        builder.AddContent(46, item.Price.ToFixed(2));
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();

            //底部按钮
            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "m-dialog-footer");
            builder.AddAttribute(50, CssScope);

            builder.OpenComponent<Button>(51);
            // The footer buttons call the same methods as the shortcut keys; the labels print
            // clearKey and handKey so that they match the keys.
            builder.AddAttribute(52, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ClearAll)));
            builder.AddAttribute(53, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.AddMarkupContent(54, "清空(");
                childBuilder.AddContent(55, clearKey);
                childBuilder.AddContent(56, ")");
            }));
            builder.CloseComponent();

            builder.OpenComponent<Button>(58);
            builder.AddAttribute(59, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(HandMake)));
            builder.AddAttribute(60, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.AddMarkupContent(61, "手工做法(");
                childBuilder.AddContent(62, handKey);
                childBuilder.AddContent(63, ")");
            }));
            builder.CloseComponent();

            builder.OpenComponent<Button>(65);
            builder.AddAttribute(66, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Submit)));
            builder.AddAttribute(67, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.AddMarkupContent(68, "确定(Enter)");
            }));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        #endregion

        #region 重写基方法

        /// <summary>
        /// 提交
        /// </summary>
        public override async Task Submit()
        {
            // The callback is awaited before closing and receives the OrderItem whose Flavors were
            // edited. Esc closes with DialogResult.Close and skips this callback.
            await OnAcceptClick.InvokeAsync(new TransparentEventArgs(TransparentAction.Close, "", OrderItem));
            await Close(DialogResult.Yes);
        }

        protected override bool EnabledShortcutKey => true;
        /// <summary>
        /// 添加快捷键操作,越少越好
        /// </summary>
        protected override void RegisterShortcutKey()
        {
            //监听shift按键输入
            AddShortcutKey(new Dictionary<string, Func<Task>>
            {
                //Esc键关闭
                {BusinessConsts.CLOSE_KEY, ()=> InvokeAsync(async () =>
                {
                    // Each handler is wrapped in InvokeAsync so that it runs on the component's
                    // synchronization context.
                    await Close(DialogResult.Close);
                })},
                {clearKey, ()=> InvokeAsync(async () =>
                {
                    await ClearAll();
                })},
                {handKey, ()=> InvokeAsync(async () =>
                {
                    await HandMake();
                })},
            });

            //监听enter按键输入
            AddEnterKey(ShortcutKeyEnter);
        }

        /// <summary>
        /// The Enter key runs Submit and then asks for a re-render through InvokeAsync, because
        /// this path is not a Blazor event callback.
        /// </summary>
        private async Task ShortcutKeyEnter()
        {
            await Submit();
            await InvokeAsync(StateHasChanged);
        }

        protected override Task OnInitializedAsync()
        {
            // Index 0 gets a category with an empty Id, and OnSelectCategory treats an empty Id as
            // no filter, so choosing it lists every make.
            categoryList = BusinessDataCache.Cache.MakeCategories.DeepCloneByEmit();
            categoryList.Insert(0, new MakeCategory { Name = "<全部>", Id = string.Empty, Color = "#000" });

            makes = BusinessDataCache.Cache.MakeInfos.DeepCloneByEmit();

            // At start the visible list is the unfiltered makes list itself.
            currentMakeList = makes;

            return base.OnInitializedAsync();
        }

        #endregion

        /// <summary>
        /// 类别列表
        /// </summary>
        private List<MakeCategory> categoryList = new List<MakeCategory>();

        /// <summary>
        /// 菜品做法列表
        /// </summary>
        private List<MakeInfo> makes = new List<MakeInfo>();
        /// <summary>
        /// 选中的类型ID
        /// </summary>
        private string selectedCategoryId = string.Empty;
        /// <summary>
        /// 当前类型下的做法
        /// </summary>
        private List<MakeInfo> currentMakeList = new List<MakeInfo>();

        #region 交互方法

        private async Task OnSelectCategory(MakeCategory category)
        {
            // A null category, or a missing Id, becomes "", which selects the unfiltered view.
            selectedCategoryId = category?.Id ?? "";

            currentMakeList = makes;
            if (!string.IsNullOrWhiteSpace(selectedCategoryId))
            {
                // List.FindAll returns a new list, so makes keeps every entry. For example,
                // selecting category Id "K" shows only the makes whose CategoryId is "K".
                currentMakeList = currentMakeList.FindAll(t=>t.CategoryId== selectedCategoryId);
            }

            await Task.CompletedTask;
        }

        private async Task OnSelectMake(MakeInfo make)
        {
            // A make already on the item is found by MakeId; null means the make is not selected
            // yet.
            var flavorItem = OrderItem.Flavors.FirstOrDefault(x => x.MakeId == make.Id);
            // The single or multiple choice mode comes from the make's category and is written
            // onto the make. If no category has that Id, the make counts as single choice (1).
            make.IsRadio = categoryList.Find(x => x.Id == make.CategoryId)?.IsRadio ?? 1;
            if (make.IsRadio == 1) //如果是单选
            {
                // Single-choice flavors are stored with Group equal to their CategoryId, so this
                // drops any other pick from the same category. Multi-choice and hand-written
                // flavors use their own Id as Group and are not matched.
                var icList = OrderItem.Flavors.FindAll(t => t.Group == make.CategoryId && t.MakeId != make.Id);
                foreach (var ic in icList)
                {
                    // The loop walks the list returned by FindAll, so removing entries from
                    // Flavors does not disturb it.
                    OrderItem.Flavors.Remove(ic);
                }
            }
            if (flavorItem == null)
            {
                // A new flavor starts at BaseQuantity 1 and takes the order item's quantity: with
                // OrderItem.Quantity 2, Quantity is 2 and Price equals the make's AddPrice.
                var item = new FlavorItem
                {
                    Id = SnowFlakeUtil.GetIdStr(),
                    TenantId = OrderItem.TenantId,
                    OrderId = OrderItem.OrderId,
                    TradeNo = OrderItem.TradeNo,
                    MakeId = make.Id,
                    Quantity = OrderItem.Quantity,
                    SalePrice = make.AddPrice,
                    Price = make.AddPrice,
                    Name = make.Description,
                    Hand = 0,
                    QtyFlag = make.QtyFlag,
                    ItemId = OrderItem.Id,
                    IsRadio = make.IsRadio,
                    BaseQuantity = 1
                };
                // Single choice groups by category so that the removal above can find the pick
                // later; multiple choice uses the flavor's own Id so that it never joins a
                // category group.
                if (make.IsRadio == 0) //如果是多选，克隆一份做法放在，不影响其他分组
                    item.Group = item.Id;
                else// 单选
                    item.Group = make.CategoryId;
                item.CreateDate = DateTimeUtil.GetNowFormat();
                item.CreateUser = BusinessConsts.Worker.No;
                OrderItem.Flavors.Add(item);
            }
            else if (make.Type == 1)
            {
                // Only a make whose Type is 1 stacks on a repeat click; for any other type a
                // repeat click adds nothing. Quantity is recomputed from BaseQuantity:
                // BaseQuantity 1→2 with OrderItem.Quantity 3 gives Quantity 6.
                flavorItem.BaseQuantity += 1;

                flavorItem.Quantity = flavorItem.BaseQuantity * OrderItem.Quantity;
                flavorItem.ModifyDate = DateTimeUtil.GetNowFormat();
                flavorItem.ModifyUser = BusinessConsts.Worker.No;
            }

            await Task.CompletedTask;
        }

        private async Task OnRemoveSelect(FlavorItem flavor)
        {
            // Removal is by reference, so only the clicked entry goes, even if another entry has
            // the same name.
            OrderItem.Flavors.Remove(flavor);

            await Task.CompletedTask;
        }

        /// <summary>
        /// 清空
        /// </summary>
        /// <returns></returns>
        private async Task ClearAll()
        {
            // The null-conditional operator makes this a no-op when Flavors is null.
            OrderItem.Flavors?.Clear();
            await Task.CompletedTask;
        }

        /// <summary>
        /// 手写做法
        /// </summary>
        /// <returns></returns>
        private async Task HandMake()
        {
            // Opens InputDialog with an empty starting text and waits for the string it returns.
            var input = await AlertDialog.ShowDialog<InputDialog, string>(new DialogCompOption()
            {
                Title = "手写做法",
                Size = Size.Medium,
                ComponentParamters = new Dictionary<string, object>
                {
                    ["Input"] = string.Empty
                }
            });
            // Null, empty or whitespace-only input adds nothing.
            if (!string.IsNullOrWhiteSpace(input))
            {
                // Text is capped at 128 characters, so a 200-character entry keeps its first 128.
                if(input.Length > 128)//如果长度超过了，截取
                    input = input.Substring(0,128);
                // A hand-written flavor gets a newly generated MakeId, a price of 0 and Quantity 1
                // whatever the item's quantity, and is marked with Hand = 1.
                var item = new FlavorItem
                {
                    Id = SnowFlakeUtil.GetIdStr(),
                    TenantId = OrderItem.TenantId,
                    OrderId = OrderItem.OrderId,
                    TradeNo = OrderItem.TradeNo,
                    MakeId = SnowFlakeUtil.GetIdStr(),
                    Quantity = 1,
                    SalePrice = 0,
                    Price = 0,
                    Name = input,
                    Hand = 1,
                    QtyFlag = 1,
                    ItemId = OrderItem.Id,
                    IsRadio = 0,
                    BaseQuantity = 1
                };
                // Using its own Id as Group keeps the single-choice removal in OnSelectMake from
                // matching it.
                item.Group = item.Id;
                item.CreateDate = DateTimeUtil.GetNowFormat();
                item.CreateUser = BusinessConsts.Worker.No;
                OrderItem.Flavors.Add(item);
                // Asks for a re-render so that the new entry shows; HandMake can also be reached
                // from the shortcut-key path through InvokeAsync, which does not re-render on its
                // own.
                StateHasChanged();
            }
        }
        #endregion

        /// <summary>
        /// These letters are registered as shortcut keys and printed in the button labels, so one
        /// change here updates both.
        /// </summary>
        private string clearKey = "c";
        private string handKey = "h";
    }
}
