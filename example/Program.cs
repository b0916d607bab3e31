/*
 * Builds each service by hand from its SQL Server provider, keeping one WfTaskStepProvider so the
 * submit can find the step that the create produced. The same WfExecuteModel is reused for both
 * workflow calls, with only the task, type, step and note changed in between.
 */
using System;
using MiveNex.DBProvider.SQLServer;
using MiveNex.Service;
using MiveNex.Util.WorkFlow;

namespace MiveNex.Example
{
    /// <summary>
    /// 示例：登录，读取顶级菜单（缓存），创建并提交一个请假任务
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            var staffService = new StaffService(new StaffProvider());
            var menuService = new MenuService(new MenuProvider());
            var taskStepProvider = new WfTaskStepProvider();
            var workFlowService = new WorkFlowService(new WfProcessProvider(), new WfActivityProvider(), new WfTaskProvider(), taskStepProvider, new StaffProvider());

            var staff = staffService.CheckLogin("admin", "123456");
            Console.WriteLine("登录：" + staff.STAFF_NAME);

            foreach (var menu in menuService.FindParents(true))
            {
                Console.WriteLine("菜单：" + menu.MENU_NAME);
            }

            // The start activity serves twice: the task is created at it, then the task's step at
            // that activity is looked up for the submit.
            var startActId = new Guid("00000001-0000-0000-0000-000000000001");
            var model = new WfExecuteModel
            {
                Type = WfExecuteType.Create,
                ProcId = 1,
                ActId = startActId,
                OrganId = 1,
                SenderId = staff.STAFF_ID,
                SenderName = staff.STAFF_NAME,
                Title = "请假申请",
                Level = 1
            };
            var created = workFlowService.Execute(model);
            Print(created, model);

            // Create is expected to return the new task's id in data; anything else there makes
            // this cast throw.
            model.TaskId = (Guid)created.data;
            model.Type = WfExecuteType.Submit;
            model.StepId = taskStepProvider.FindEntity(model.TaskId, startActId).STEP_ID;
            model.Note = "请审批";
            Print(workFlowService.Execute(model), model);
        }

        private static void Print(WfResultModel result, WfExecuteModel model)
        {
            Console.WriteLine("{0}：errcode={1} message={2} data={3}", model.Type, result.errcode, result.message, result.data);
        }
    }
}
