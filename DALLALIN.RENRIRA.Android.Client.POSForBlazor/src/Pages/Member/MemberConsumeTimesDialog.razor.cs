/*
 * Shows a dialog where a member spends counted-use project balances. On initialization it loads
 * the member's project rows from MemberApi into ProjetItems and renders them as a table. In each
 * row the user picks a salesperson, behind a permission check, and sets how many uses to spend,
 * from zero up to the remaining count. These edits are written straight into the row objects,
 * along with the Description remark. Submit then reads that shared state, sends the rows with a
 * positive quantity, shows a summary, writes one log entry per returned project, closes the dialog
 * and starts ticket printing without waiting for it.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Common;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using System.Linq.Expressions;
using System.Text;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Member
{
    public class MemberConsumeTimesDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Rows from MemberTimesCountQuery; each row's quantity and worker are changed in place by
        /// the table callbacks, and GetConsumeItems reads those same fields back when Submit runs.
        /// </summary>
        List<MemberTimesCountProjectItemExtend> ProjetItems { get; set; } = new();

        [Parameter]
        public Model.Member Member { get; set; } = default!;
        [Parameter]
        public MemberCard Card { get; set; } = default!;

        /// <summary>
        /// Remark bound to the input under the table; it is sent with the consume request and also
        /// passed to ticket printing.
        /// </summary>
        string Description { get; set; } = string.Empty;


       protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Runs after the base initialization, so anything the base class sets up is in place
            // before the query runs.
            await LoadData();
        }

        private async Task LoadData()
        {
            await Invoke(async () =>
            {
                CheckOnline(); //检测是否在线及登录是否有效
                ThrowMsgExIF(null == Member, "会员不能为空");

                // Assigning a new list replaces every row, so any quantities or workers set before
                // a reload are discarded.
                ProjetItems = await new MemberApi().MemberTimesCountQuery(Member!.Id);

            });
            // Requests a re-render with the loaded rows before calling the page script initTable,
            // so the script is called after the table is queued to be drawn with data.
            StateHasChanged();
            await JSRuntime.InvokeVoidAsync("initTable");
        }

        /// <summary>
        /// 选择消费员
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private async Task OnSelectWorker(MemberTimesCountProjectItemExtend item)
        {
            await Invoke(async () =>
            {
                // The selection dialog is opened only through CheckAuthz's callback under the
                // worker-edit permission code, never directly from the row click.
                await CheckAuthz(ModuleKeyCode.MemberConsumeTimesEditWorker, async (auth) =>
                {
                    await OnSelectWorkerCallback(auth, item);
                });
            });
        }

        private async Task OnSelectWorkerCallback(AuthVModel auth, MemberTimesCountProjectItemExtend item)
        {
            await Invoke(async () =>
            {
                // The dialog's return value is not used; the choice is applied by the
                // SelectedWorkerChanged callback writing item.worker, which the row label and
                // GetConsumeItems both read.
                var worker = await AlertDialog.ShowDialog<SelectWorkerDialogComp, Model.Worker>(new DialogCompOption()
                {
                    Title = "选择营业员",
                    Size = Size.Medium,
                    ComponentParamters = new Dictionary<string, object?>
                    {
                        { nameof(SelectWorkerDialogComp.SelectedWorker), item.worker },
                        { nameof(SelectWorkerDialogComp.SelectedWorkerChanged), EventCallback.Factory.Create<Model.Worker>(this, (v) => item.worker = v) },
                    }
                });
            });
        }


        public override async Task Submit()
        {
            await InvokeInLoading(async () =>
            {
                CheckOnline(); //检测是否在线及登录是否有效
                CheckTrainingMode(); //如果是练习模式，不能操作
                ThrowMsgExIF(null == Member, "会员不能为空");

                // A null Card passes this check; only a card that is present and whose status is
                // not the normal value is rejected.
                ThrowMsgExIF(null != Card && Card.Status != (int)MemberCardStatusEnum.正常, "会员卡状态非法");

                // Only rows with a quantity above zero are sent, so a table where every quantity
                // is still 0 stops here.
                var consumeItems = GetConsumeItems();
                ThrowMsgExIF(consumeItems.Count == 0, "请设置消费的项目数量");

                // A new id is generated on each Submit call, so pressing confirm twice produces
                // two separate consume requests.
                var consumeId = SnowFlakeUtil.GetIdStr();

                var response = await new MemberApi().MemberTimesConsume(consumeId, Member!.Id, Description, consumeItems);

                var strb = new StringBuilder();
                strb.AppendLine("消费成功！");
                strb.AppendLine("会员：" + response.Name);
                // Builds the summary from the server response, not from the local rows, so the
                // counts shown are before, spent and remaining as returned.
                foreach (var item in response.ConsumeProjectList)
                {
                    strb.AppendLine("项目：" + item.ProjectName);
                    strb.AppendLine("消费前次数:" + item.PreQuantity + " 消费次数:" + item.ConsumeQuantity + " 剩余次数:" + item.AftQuantity);
                    // One log entry is written per returned project, each with that project's
                    // remaining count.
                    string strLog2 = $"门店:{BusinessConsts.StoreName},[{BusinessConsts.WorkerName}]执行了[计次消费]操作,会员号为[{Member.Mobile}],消费项目为[{item.ProjectName}],剩余次数为[{item.AftQuantity}]";
                    //写入操作日志
                    WriteBizLog(LogAction.Edit, ModuleKeyCode.MemberTimesConsume, strLog2);
                }
                await AlertDialog.ShowInfoMessage(strb.ToString());
                // The dialog closes after the message box is awaited and before printing starts.
                await Close(DialogResult.Close);

                //打印小票                             
                _ = Task.Run(async () =>
                {
                    await PrintHelper.PrintConsumeTimesTicket(PrintTicketEnum.会员计次消费, response, Description);
                });
            });
        }


        private List<MemberTimesConsumeItem>  GetConsumeItems()
        {
           // Example: three rows with quantities 2, 0 and 1 yield two items; a row with no worker
           // chosen sends empty salesCode and salesName.
           return ProjetItems.Where(o => o.quantity > 0).Select(o => new MemberTimesConsumeItem()
           {
               recordId = o.recordId,
               quantity = o.quantity,
               salesCode = o.worker?.No ?? string.Empty,
               salesName = o.worker?.Name ?? string.Empty   
           }).ToList();
        }

        /// <summary>
        /// Render tree written by hand. Inside the row loop the same sequence numbers repeat for
        /// every row, and SetKey lets the diff match each row by its record instead of by position.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-content");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "dialog-main m-row-height-full");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "dialog-main-left m-form");

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "m-table-container");

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "m-table-inner");

            builder.OpenElement(15, "table");
            builder.AddMarkupContent(17, "<colgroup><col style=\"width: 5rem;\"><col style=\"width: 16.125rem;\"><col style=\"width: 5rem;\"><col style=\"width: 6rem;\"><col style=\"width: 5rem;\"><col style=\"width: 8.5rem;\"></colgroup>");
            builder.AddMarkupContent(18, "<thead><tr><th>项目编号</th><th>项目名称</th><th>剩余次数</th><th>有效期至</th><th>导购</th><th>本次使用次数</th></tr></thead>");

            builder.OpenElement(19, "tbody");
            if (!ProjetItems.IsNullOrEmpty())
            {
                foreach (var item in ProjetItems)
                {
                    builder.OpenElement(21, "tr");
                    // Keys must be unique among sibling rows, so each recordId appears once in the
                    // list.
                    builder.SetKey(item.recordId);

                    builder.OpenElement(23, "td");
                    builder.AddContent(25, item.projectNo);
                    builder.CloseElement();

                    builder.OpenElement(27, "td");
                    builder.AddContent(29, item.projectName);
                    builder.CloseElement();

                    builder.OpenElement(31, "td");
                    builder.AddContent(33, item.effectiveCount);
                    builder.CloseElement();

                    builder.OpenElement(35, "td");
                    builder.AddContent(37, item.endDate);
                    builder.CloseElement();

                    builder.OpenElement(39, "td");
                    builder.OpenElement(41, "label");
                    builder.AddAttribute(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await OnSelectWorker(item)));
                    builder.AddAttribute(43, "tabindex", item.GetHashCode());
                    // The label shows the chosen worker's name, or a prompt text until one is
                    // picked.
                    builder.AddContent(45, item.worker?.Name ?? "选择导购");
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(47, "td");
                    builder.OpenComponent<BootstrapInputNumber<int>>(49);
                    builder.AddAttribute(50, "ShowButton", true);
                    builder.AddAttribute(51, "MinusIcon", "fa-solid fa-minus");
                    builder.AddAttribute(52, "PlusIcon", "fa-solid fa-plus");
                    builder.AddAttribute(53, "Step", "1");
                    builder.AddAttribute(54, "Min", "0");
                    // Bounds the stepper to 0 through the remaining count; with 5 uses left the
                    // input accepts 0 to 5.
                    builder.AddAttribute(55, "Max", item.effectiveCount.ToString());
                    builder.AddAttribute(56, "Value", item.quantity);
                    // Writes into the row object itself, which is what GetConsumeItems later
                    // filters on.
                    builder.AddAttribute(57, "ValueChanged", EventCallback.Factory.Create<int>(this, (int value) => item.quantity = value));
                    builder.AddAttribute(58, "ValueExpression", (Expression<Func<int>>)(() => item.quantity));
                    builder.CloseComponent();
                    builder.CloseElement();

                    builder.CloseElement();
                }
            }
            // Closes tbody, then the table, m-table-inner and m-table-container in that order.
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "class", "m-form-item");
            builder.AddAttribute(62, "style", "margin-top: 1rem;");
            builder.AddMarkupContent(64, "<div class=\"m-form-label\">备注：</div>");
            builder.OpenComponent<BootstrapInput<string>>(65);
            // Two-way binding of the remark; ValueExpression gives the input the bound field for
            // validation.
            builder.AddAttribute(66, "Value", Description);
            builder.AddAttribute(67, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => Description = value));
            builder.AddAttribute(68, "ValueExpression", (Expression<Func<string>>)(() => Description));
            builder.CloseComponent();
            builder.CloseElement();

            // Closes the left column that holds both the table and the remark input.
            builder.CloseElement();

            builder.OpenElement(70, "div");
            builder.AddAttribute(71, "class", "dialog-main-right");
            builder.OpenComponent<MemberInfoPlanComp>(73);
            builder.AddAttribute(74, "style", "height: 100%;");
            builder.AddAttribute(75, "ShowBtn", false);
            builder.AddAttribute(76, "Member", Member);
            // The info panel can replace Member and Card; Submit reads these properties, so a
            // replacement changes what is validated and sent.
            builder.AddAttribute(77, "MemberChanged", EventCallback.Factory.Create<Model.Member>(this, (Model.Member value) => Member = value));
            builder.AddAttribute(78, "Card", Card);
            builder.AddAttribute(79, "CardChanged", EventCallback.Factory.Create<MemberCard>(this, (MemberCard value) => Card = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(81, "div");
            builder.AddAttribute(82, "class", "m-dialog-footer");
            builder.OpenComponent<Button>(84);
            builder.AddAttribute(85, "Text", "确认(Enter)");
            // Confirm runs the same Submit used as the dialog's submit override.
            builder.AddAttribute(86, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            builder.CloseComponent();
            builder.OpenComponent<Button>(88);
            builder.AddAttribute(89, "Color", Color.Secondary);
            builder.AddAttribute(90, "Text", "取消");
            // Cancel closes with the same DialogResult.Close value that Submit uses after a
            // successful consume.
            builder.AddAttribute(91, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close(DialogResult.Close)));
            builder.CloseComponent();
            builder.CloseElement();

            // Closes the outer dialog-content element opened at the start of the method.
            builder.CloseElement();
        }
    }
}
