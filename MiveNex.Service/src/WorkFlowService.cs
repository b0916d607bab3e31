/*
 * Runs a workflow engine over processes, their activity definitions, tasks and task steps. Execute
 * checks the process id, loads the process and its activities into instance fields, then
 * dispatches to create, save, submit, take back or send back a task. A task keeps its current
 * activity ids and names as comma-joined strings. Each task step records one visit to an activity,
 * with ACT_STATUS 0 for pending and 1 for done. Submit follows the activity's ACT_TO list,
 * resolving Diamond branches and Sum joins, and goes through addNextTaskStep to create new pending
 * steps or reuse existing ones. The fields are overwritten on every Execute call, so the private
 * handlers only see data that Execute loaded for the current request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiveNex.IService;
using MiveNex.DBProvider;
using MiveNex.Entity;
using MiveNex.Util;
using MiveNex.Util.WorkFlow;

namespace MiveNex.Service
{
    public class WorkFlowService:IWorkFlowService
    {
        IWfProcessProvider wfProcessProvider;
        IWfActivityProvider wfActivityProvider;
        IWfTaskProvider wfTaskProvider;
        IWfTaskStepProvider wfTaskStepProvider;
        IStaffProvider staffProvider;

        public WorkFlowService(IWfProcessProvider _wfProcessProvider, IWfActivityProvider _wfActivityProvider, IWfTaskProvider _wfTaskProvider, IWfTaskStepProvider _wfTaskStepProvider, IStaffProvider _staffProvider)
        {
            this.wfProcessProvider = _wfProcessProvider;
            this.wfActivityProvider = _wfActivityProvider;
            this.wfTaskProvider = _wfTaskProvider;
            this.wfTaskStepProvider = _wfTaskStepProvider;
            this.staffProvider = _staffProvider;
        }

        /// <summary>
        /// Holds the process and activity list loaded by Execute for the current request. Every
        /// handler reads these fields, so no private method can run before Execute has filled them.
        /// </summary>
        private WfProcessEntity wfProcessEntity;
        private List<WfActivityEntity> wfActivityEntitys;      


        public WfResultModel Execute(WfExecuteModel executeModel)
        {
            WfResultModel resultModel = new WfResultModel();

            //验证参数
            if (executeModel.ProcId == 0)
            {
                // Throughout this class, errcode 0 marks a failure and 1 marks success, and
                // message carries a readable reason.
                resultModel.errcode = 0;
                resultModel.message = "流程ID错误";
                return resultModel;
            }

            //取流程信息
            wfProcessEntity = wfProcessProvider.FindEntity(executeModel.ProcId);
            if (wfProcessEntity == null)
            {
                resultModel.errcode = 0;
                resultModel.message = "流程不存在或已失效";
                return resultModel;
            }           

            //取流程中步骤
            wfActivityEntitys = wfActivityProvider.FindList(executeModel.ProcId).ToList();
            if (wfActivityEntitys == null)
            {
                resultModel.errcode = 0;
                resultModel.message = "未找到流程步骤配置";
                return resultModel;
            }

            //根据操作类型调用方法
            switch (executeModel.Type)
            {
                case WfExecuteType.Create:                    
                    // Each handler builds and returns its own result, which replaces the one
                    // created at the top of Execute.
                    resultModel = executeCreate(executeModel);
                    break;
                case WfExecuteType.Save:
                    resultModel = executeSave(executeModel);
                    break;
                case WfExecuteType.Submit:
                    resultModel = executeSubmit(executeModel);
                    break;
                case WfExecuteType.Take:
                    resultModel = executeTake(executeModel);
                    break;
                case WfExecuteType.Back:
                    resultModel = executeBack(executeModel);
                    break;
                default:
                    resultModel.errcode = 0;
                    resultModel.message = "流程处理类型为空";
                    break;
            }

            return resultModel;
        }

        /// <summary>
        /// 创建流程
        /// </summary>
        /// <param name="executeModel"></param>
        /// <returns></returns>
        private WfResultModel executeCreate(WfExecuteModel executeModel)
        {
            WfResultModel resultModel = new WfResultModel();

            //取当前步骤
            WfActivityEntity actEntity = wfActivityEntitys.Find(p => p.ACT_ID == executeModel.ActId);
            // Activities are matched by ACT_ID within the list loaded for this process only. An
            // ActId from another process is reported as missing.
            if (actEntity == null)
            {
                resultModel.errcode = 0;
                resultModel.message = string.Format("当前活动配置不存在 PROC_ID={0}, ACT_ID={1}", executeModel.ProcId, executeModel.ActId);
                return resultModel;
            }

            //活动类型是否是开始
            if (!actEntity.ACT_TYPE.Equals(WfActivityType.Start.ToString()))
            {
                resultModel.errcode = 0;
                resultModel.message = string.Format("当前活动配置不是开始步骤 PROC_ID={0}, ACT_ID={1}", executeModel.ProcId, executeModel.ActId);
                return resultModel;
            }

            // The same id is used for the task row and for its first step, which links the two.
            Guid newTaskId = Guid.NewGuid();

            //创建任务
            WfTaskEntity taskEntity = new WfTaskEntity();
            taskEntity.TASK_ID = newTaskId;
            taskEntity.PTASK_ID = executeModel.PTaskId;
            taskEntity.PROC_ID = executeModel.ProcId;
            // When the caller supplies no task number, the provider generates one from the process
            // CODE_ID and the request's organisation.
            if (executeModel.TaskNo.IsEmpty())
            {
                taskEntity.TASK_NO = wfTaskProvider.GetNewTaskNo(wfProcessEntity.CODE_ID, executeModel.OrganId);
            }
            else
            {
                taskEntity.TASK_NO = executeModel.TaskNo;
            }
            taskEntity.TASK_TITLE = executeModel.Title;
            taskEntity.TASK_LEVEL = executeModel.Level;
            taskEntity.ORGAN_ID = executeModel.OrganId;
            // The task's current-activity fields start out holding only the start activity.
            taskEntity.ACT_IDS = actEntity.ACT_ID.ToString();
            taskEntity.ACT_NAMES = actEntity.ACT_NAME;
            wfTaskProvider.Insert(taskEntity);

            //创建任务步骤
            WfTaskStepEntity taskStepEntity = new WfTaskStepEntity();
            taskStepEntity.STEP_ID = Guid.NewGuid();
            taskStepEntity.TASK_ID = newTaskId;
            taskStepEntity.ACT_ID = actEntity.ACT_ID;

            taskStepEntity.SENDER_ID = executeModel.SenderId;
            taskStepEntity.SENDER_NAME = executeModel.SenderName;
            taskStepEntity.SENDER_TIME = MiveNex.Util.Time.Now;

            // The creator is both sender and receiver of the first step. The step is marked as
            // assigned (IS_SIGN false) and pending (ACT_STATUS 0), so it stays with the creator
            // until it is submitted.
            taskStepEntity.RECEIVE_ID = executeModel.SenderId;
            taskStepEntity.RECEIVE_NAME = executeModel.SenderName;
            taskStepEntity.RECEIVE_TIME = MiveNex.Util.Time.Now;

            taskStepEntity.IS_SIGN = false;
            taskStepEntity.ACT_STATUS = 0;
            wfTaskStepProvider.Insert(taskStepEntity);


            resultModel.errcode = 1;
            resultModel.message = "创建成功";
            // Returns the new task id as data. Later Save, Submit, Take and Back requests identify
            // the task by this id.
            resultModel.data = newTaskId;
            return resultModel;
        }

        /// <summary>
        /// 保存流程
        /// </summary>
        /// <param name="executeModel"></param>
        /// <returns></returns>
        private WfResultModel executeSave(WfExecuteModel executeModel)
        {
            WfResultModel resultModel = new WfResultModel();

            //取当前步骤
            WfActivityEntity actEntity = wfActivityEntitys.Find(p => p.ACT_ID == executeModel.ActId);
            if (actEntity == null)
            {
                resultModel.errcode = 0;
                resultModel.message = string.Format("当前活动配置不存在 PROC_ID={0}, ACT_ID={1}", executeModel.ProcId, executeModel.ActId);
                return resultModel;
            }

            //获取当前任务
            WfTaskEntity taskEntity = wfTaskProvider.FindEntity(executeModel.TaskId);
            if (taskEntity == null)
            {
                resultModel.errcode = 0;
                resultModel.message = string.Format("当前流程任务不存在 PROC_ID={0}, TASK_ID={1}", executeModel.ProcId, executeModel.TaskId);
                return resultModel;
            }

            //任务是否被废止
            if (taskEntity.TASK_STATUS.In(2, 3, 4))
            {
                resultModel.errcode = 0;
                resultModel.message = "当前任务被废止或暂停";
                return resultModel;
            }


            // Without IsUpdate nothing is written, yet the method still reports success with the
            // task id.
            if (executeModel.IsUpdate)
            {
                // An empty TaskNo keeps the stored number. Title, level and organisation are
                // always overwritten, even with empty values.
                if (!executeModel.TaskNo.IsEmpty())
                {
                    taskEntity.TASK_NO = executeModel.TaskNo;
                }
                taskEntity.TASK_TITLE = executeModel.Title;
                taskEntity.TASK_LEVEL = executeModel.Level;
                taskEntity.ORGAN_ID = executeModel.OrganId;

                wfTaskProvider.Update(taskEntity);
            }

            resultModel.errcode = 1;
            resultModel.message = "保存成功";
            resultModel.data = executeModel.TaskId;
            return resultModel;
        }

        /// <summary>
        /// 提交流程
        /// </summary>
        /// <param name="executeModel"></param>
        /// <returns></returns>
        private WfResultModel executeSubmit(WfExecuteModel executeModel)
        {
            WfResultModel resultModel = new WfResultModel();

            //取当前步骤
            WfActivityEntity actEntity = wfActivityEntitys.Find(p => p.ACT_ID == executeModel.ActId);
            if (actEntity == null)
            {
                resultModel.errcode = 0;
                resultModel.message = string.Format("当前活动配置不存在 PROC_ID={0}, ACT_ID={1}", executeModel.ProcId, executeModel.ActId);
                return resultModel;
            }

            //活动类型是否是完成
            if (!actEntity.ACT_TYPE.Equals(WfActivityType.Complate.ToString()) && actEntity.ACT_TO.IsEmpty())
            {
                resultModel.errcode = 0;
                resultModel.message = "当前步骤没有定义流向";
                return resultModel;
            }

            //获取当前任务
            WfTaskEntity taskEntity = wfTaskProvider.FindEntity(executeModel.TaskId);
            if (taskEntity == null)
            {
                resultModel.errcode = 0;
                resultModel.message = string.Format("当前流程任务不存在 PROC_ID={0}, TASK_ID={1}", executeModel.ProcId, executeModel.TaskId);
                return resultModel;
            }

            //任务是否被废止
            if (taskEntity.TASK_STATUS.In(2, 3, 4))
            {
                resultModel.errcode = 0;
                resultModel.message = "当前任务被废止或暂停";
                return resultModel;
            }

            //是否通过前置步骤验证
            resultModel = checkActPrevRule(executeModel);
            if (resultModel.errcode != 1)
            {
                return resultModel;
            }

            // For a Complate activity with no ACT_TO this array is empty. The loop then adds no
            // steps, and only the current step and the task status change.
            string[] actToIds = actEntity.ACT_TO.ToArrayStringRemoveEmpty(',');
            // A Diamond activity follows only the branch chosen by DiamondIndex, a zero-based
            // position in ACT_TO. For example, with ACT_TO "a,b,c" and index 1, only b is
            // followed. An index outside the array throws IndexOutOfRangeException.
            if (actEntity.ACT_TYPE == WfActivityType.Diamond.ToString())
            {
                string selectActId = actToIds[executeModel.DiamondIndex];
                actToIds = new string[] { selectActId };
            }

            // Collects the activities the task will sit at after this submit. They are written to
            // the task's ACT_IDS and ACT_NAMES at the end.
            List<Guid> actIds = new List<Guid>();
            List<string> actNames = new List<string>();

            foreach (string nextActId in actToIds)
            {
                // A Sum node is a join and is never left pending. Once its predecessors allow it,
                // a completed step is recorded on it and pending steps are created for its own
                // successors.
                WfActivityEntity nextActEntity = wfActivityEntitys.Find(p => p.ACT_ID == nextActId.ToGuid());
                //下一个节点是否是汇总
                if (nextActEntity.ACT_TYPE == WfActivityType.Sum.ToString())
                {
                    //非多步骤,是多步骤的是否完成
                    bool nextSetupOk = true;                   

                    // Under AND, every other ACT_FROM predecessor must already have a step with
                    // ACT_STATUS 1. The current activity is skipped because it is finishing in
                    // this same call. Any rule other than AND, including OR, lets the join pass at
                    // once.
                    if ("AND".Equals(nextActEntity.ACT_PRE_RULE))
                    {
                        string[] preActIds = nextActEntity.ACT_FROM.ToArrayStringRemoveEmpty(',');
                        foreach (string preActId in preActIds)
                        {
                            //下一个汇总是否存在自己的步骤中

                            if (preActId.ToGuid() != actEntity.ACT_ID)
                            {
                                WfTaskStepEntity preStepEntity = wfTaskStepProvider.FindEntity(executeModel.TaskId, preActId.ToGuid());
                                if (preStepEntity == null)
                                {
                                    // Either a missing step or an unfinished one holds the join.
                                    // This branch then creates no steps and adds nothing to
                                    // actIds.
                                    nextSetupOk = false;
                                }
                                else if (preStepEntity.ACT_STATUS != 1)
                                {
                                    nextSetupOk = false;
                                }
                            }
                        }

                    }

                    //完成，创建到下一个活动                
                    if (nextSetupOk)
                    {
                        //当前步骤
                        WfTaskStepEntity stepEntity = new WfTaskStepEntity();
                        // The join step is written as already done: the submitter is sender and
                        // receiver, all three times are now, and ACT_STATUS is 1. PRE_ACT_ID
                        // records the activity that closed the join.
                        stepEntity.STEP_ID = Guid.NewGuid();
                        stepEntity.TASK_ID = executeModel.TaskId;
                        stepEntity.PRE_ACT_ID = executeModel.ActId;
                        stepEntity.ACT_ID = nextActEntity.ACT_ID;
                        stepEntity.SENDER_ID = executeModel.SenderId;
                        stepEntity.SENDER_NAME = executeModel.SenderName;
                        stepEntity.SENDER_TIME = MiveNex.Util.Time.Now;

                        stepEntity.RECEIVE_ID = executeModel.SenderId;
                        stepEntity.RECEIVE_NAME = executeModel.SenderName;
                        stepEntity.RECEIVE_TIME = MiveNex.Util.Time.Now;

                        stepEntity.COMPLETE_TIME = MiveNex.Util.Time.Now;

                        stepEntity.IS_SIGN = false;
                        stepEntity.ACT_STATUS = 1;
                        wfTaskStepProvider.Insert(stepEntity);

                        // The join's successors receive pending steps and become the task's
                        // current activities in place of the Sum node itself.
                        string[] autoNextActIds = nextActEntity.ACT_TO.ToArrayStringRemoveEmpty(',');
                        foreach (string autoNextActivityId in autoNextActIds)
                        {
                            WfActivityEntity autoNextActivityEntity = wfActivityEntitys.Find(p => p.ACT_ID == autoNextActivityId.ToGuid());

                            //创建下一个步骤
                            addNextTaskStep(executeModel, autoNextActivityEntity);

                            // With AND predecessors p1 and p2 into join S, which leads to X:
                            // submitting p1 while p2 is pending adds nothing. Submitting p2
                            // afterwards records S as done and makes X current.
                            actIds.Add(autoNextActivityEntity.ACT_ID);
                            actNames.Add(autoNextActivityEntity.ACT_NAME);
                        }

                    }

                }
                else
                {
                    //创建下一个步骤
                    addNextTaskStep(executeModel, nextActEntity);

                    // An ordinary next activity becomes current directly, and its pending step is
                    // created or reused by addNextTaskStep.
                    actIds.Add(nextActEntity.ACT_ID);
                    actNames.Add(nextActEntity.ACT_NAME);
                }
            }

            //更新当前步骤状态
            wfTaskStepProvider.UpdateComlate(executeModel.StepId, executeModel.Note);

            //如果是开始,将任务状态为运行
            if (actEntity.ACT_TYPE.Equals(WfActivityType.Start.ToString()))
            {
                // The current step, identified by StepId, has just been closed with the note.
                // Submitting from Start then moves the task to running, status 1.
                taskEntity.TASK_STATUS = 1;
            }
            else if (!actEntity.ACT_TYPE.Equals(WfActivityType.End.ToString()) && actEntity.ACT_TYPE.Equals(WfActivityType.Complate.ToString()))
            {
                // Submitting a Complate activity sets task status 4. Any other activity type
                // leaves the task status as it was.
                taskEntity.TASK_STATUS = 4;
            }

            // Task header edits are applied here as well and are saved by the single Update below,
            // together with the status and the current activities.
            if (executeModel.IsUpdate)
            {
                if (!executeModel.TaskNo.IsEmpty())
                {
                    taskEntity.TASK_NO = executeModel.TaskNo;
                }
                taskEntity.TASK_TITLE = executeModel.Title;
                taskEntity.TASK_LEVEL = executeModel.Level;
                taskEntity.ORGAN_ID = executeModel.OrganId;

            }

            //更新任务当前步骤
            if (actIds.Count > 0)
            {
                // Ids are joined in branch order, for example "id1,id2" for two parallel
                // successors. If nothing was added, as when an AND join is still waiting, the task
                // keeps its previous ACT_IDS and ACT_NAMES.
                taskEntity.ACT_IDS = String.Join(",", actIds.ToArray());
                taskEntity.ACT_NAMES = String.Join(",", actNames.ToArray());
            }

            
            // One Update writes the status, header and current-activity changes together, after
            // all step inserts and updates.
            wfTaskProvider.Update(taskEntity);

            resultModel.errcode = 1;
            resultModel.message = "提交成功";
            resultModel.data = executeModel.TaskId;
            return resultModel;
        }


        /// <summary>
        /// 验证操作环节的前置规则
        /// </summary>
        /// <param name="executeModel"></param>
        /// <returns></returns>
        private WfResultModel checkActPrevRule(WfExecuteModel executeModel)
        {
            WfResultModel resultModel = new WfResultModel();

            //取当前步骤
            WfActivityEntity actEntity = wfActivityEntitys.Find(p => p.ACT_ID == executeModel.ActId);

            // The current activity is read again from the loaded list; executeSubmit has already
            // confirmed that it exists. An empty ACT_FROM, or a rule that is neither AND nor OR,
            // passes with no checks.
            if (!actEntity.ACT_FROM.IsEmpty())
            {
                string[] preActivityIds = actEntity.ACT_FROM.ToArrayStringRemoveEmpty(',');

                // AND fails on the first predecessor that has no step for this task or a step
                // whose ACT_STATUS is not 1.
                if ("AND".Equals(actEntity.ACT_PRE_RULE))
                {
                    foreach (string preActivityId in preActivityIds)
                    {                       
                        WfTaskStepEntity preStepEntity = wfTaskStepProvider.FindEntity(executeModel.TaskId, preActivityId.ToGuid());
                        if (preStepEntity == null)
                        {
                            resultModel.errcode = 0;
                            resultModel.message = "规定所有步骤必需完成,数据为空";
                            return resultModel;
                        }
                        if (preStepEntity.ACT_STATUS != 1)
                        {
                            resultModel.errcode = 0;
                            resultModel.message = "规定所有步骤必需完成,状态未完成";
                            return resultModel;
                        }
                    }
                }
                else if ("OR".Equals(actEntity.ACT_PRE_RULE))
                {
                    // OR passes once any predecessor has a step with ACT_STATUS 1. Missing steps
                    // are ignored, and the check fails only when none is done.
                    bool isExecuteAuthority = false;
                    foreach (string preActivityId in preActivityIds)
                    {                       
                        WfTaskStepEntity preStepEntity = wfTaskStepProvider.FindEntity(executeModel.TaskId, preActivityId.ToGuid());
                        if (preStepEntity != null)
                        {                           
                            if (preStepEntity.ACT_STATUS == 1)
                            {
                                isExecuteAuthority = true;
                            }
                        } 
                    }
                    if (!isExecuteAuthority)
                    {
                        resultModel.errcode = 0;
                        resultModel.message = "有一步骤完成即可,全部未完成";
                        return resultModel;
                    }
                }
            }

            // On success the result carries the task id, in the same form the handlers return.
            resultModel.errcode = 1;
            resultModel.message = "成功";
            resultModel.data = executeModel.TaskId;
            return resultModel;
        }

        /// <summary>
        /// 创建下一个任务步骤
        /// </summary>
        /// <param name="executeModel"></param>
        /// <param name="nextActivityEntity"></param>
        private void addNextTaskStep(WfExecuteModel executeModel, WfActivityEntity nextActivityEntity)
        {
            //根据任务ID及步骤ID读取未完成的任务步骤 
            WfTaskStepEntity nextStepEntity = wfTaskStepProvider.FindUnDealEntity(executeModel.TaskId, nextActivityEntity.ACT_ID);
            // If a pending step already exists for this task and activity, it is reused rather
            // than duplicated, for example when two branches or a send-back reach the same
            // activity. Only its predecessor and sender fields are refreshed, and its receiver is
            // kept.
            if (nextStepEntity == null)
            {
                WfTaskStepEntity stepEntity = new WfTaskStepEntity();
                stepEntity.STEP_ID = Guid.NewGuid();
                stepEntity.TASK_ID = executeModel.TaskId;
                stepEntity.PRE_ACT_ID = executeModel.ActId;
                stepEntity.ACT_ID = nextActivityEntity.ACT_ID;
                stepEntity.SENDER_ID = executeModel.SenderId;
                stepEntity.SENDER_NAME = executeModel.SenderName;
                stepEntity.SENDER_TIME = MiveNex.Util.Time.Now;
                // The new step starts unassigned (IS_SIGN true) and pending. A receiver is filled
                // in, and IS_SIGN cleared, only when exactly one staff member is resolved.
                stepEntity.IS_SIGN = true;
                stepEntity.ACT_STATUS = 0;

                //计算RECEIVE
                if ("STAFF".Equals(nextActivityEntity.RECEIVE_TYPE))
                {
                    // For the STAFF receive type, RECEIVE_ID names a single staff member. If that
                    // member is not found, the step stays unassigned with no receiver.
                    StaffEntity staff = staffProvider.FindEntity(nextActivityEntity.RECEIVE_ID);

                    if (staff != null)
                    {
                        stepEntity.IS_SIGN = false;
                        stepEntity.RECEIVE_ID = staff.STAFF_ID;
                        stepEntity.RECEIVE_NAME = staff.STAFF_NAME;
                        stepEntity.RECEIVE_TIME = MiveNex.Util.Time.Now;
                    }
                }
                else
                {
                    // Any other receive type resolves candidates from RECEIVE_ID within the
                    // request's OrganId. With exactly one match that person receives the step;
                    // zero or two or more matches leave it unassigned with no receiver set.
                    List<StaffEntity> staffs = staffProvider.FindList(nextActivityEntity.RECEIVE_ID, executeModel.OrganId).ToList();
                    if (staffs != null && staffs.Count == 1)
                    {
                        stepEntity.IS_SIGN = false;
                        stepEntity.RECEIVE_ID = staffs[0].STAFF_ID;
                        stepEntity.RECEIVE_NAME = staffs[0].STAFF_NAME;
                        stepEntity.RECEIVE_TIME = MiveNex.Util.Time.Now;
                    }
                }

                wfTaskStepProvider.Insert(stepEntity);
            }
            else
            {
                nextStepEntity.PRE_ACT_ID = executeModel.ActId;
                nextStepEntity.ACT_ID = nextActivityEntity.ACT_ID;
                nextStepEntity.SENDER_ID = executeModel.SenderId;
                nextStepEntity.SENDER_NAME = executeModel.SenderName;
                nextStepEntity.SENDER_TIME = MiveNex.Util.Time.Now;

                // The reused step keeps its STEP_ID and status and is updated in place.
                wfTaskStepProvider.Update(nextStepEntity);
            }
        }

        /// <summary>
        /// 收回处理
        /// </summary>
        /// <param name="executeModel"></param>
        /// <returns></returns>
        private WfResultModel executeTake(WfExecuteModel executeModel)
        {
            WfResultModel resultModel = new WfResultModel();

            //取当前步骤
            WfActivityEntity actEntity = wfActivityEntitys.Find(p => p.ACT_ID == executeModel.ActId);
            if (actEntity == null)
            {
                resultModel.errcode = 0;
                resultModel.message = string.Format("当前活动配置不存在 PROC_ID={0}, ACT_ID={1}", executeModel.ProcId, executeModel.ActId);
                return resultModel;
            }

            //是否定义流向
            if (actEntity.ACT_TO.IsEmpty())
            {
                // With no outgoing activities there are no later steps to withdraw, so take back
                // is refused.
                resultModel.errcode = 0;
                resultModel.message = "当前步骤没有定义流向";
                return resultModel;
            }

            //获任务
            WfTaskEntity taskEntity = wfTaskProvider.FindEntity(executeModel.TaskId);
            if (taskEntity == null)
            {
                resultModel.errcode = 0;
                resultModel.message = "未能找到当前任务";
                return resultModel;
            }

            // Only a running task, status 1, can be taken back. A task still at its start
            // activity, or one that is paused, abolished or finished, is refused.
            if (taskEntity.TASK_STATUS != 1)
            {
                resultModel.errcode = 0;
                resultModel.message = "运行或废止以及完成的任务不可收回";
                return resultModel;
            }

            WfTaskStepEntity stepEntity = wfTaskStepProvider.FindEntity(executeModel.StepId);
            if (stepEntity == null)
            {
                resultModel.errcode = 0;
                resultModel.message = "未能找到当前任务步骤";
                return resultModel;
            }

            // The step being taken back must already be done (ACT_STATUS 1), because take back
            // undoes a submit.
            if (stepEntity.ACT_STATUS != 1)
            {
                resultModel.errcode = 0;
                resultModel.message = "当前任务步骤状态未处理";
                return resultModel;
            }

            // Steps to withdraw are first collected, and are changed only after every successor
            // has been checked. A refusal part-way through therefore leaves all steps untouched.
            List<Guid> deleteStepIds = new List<Guid>();            

            string[] actToIds = actEntity.ACT_TO.ToArrayStringRemoveEmpty(',');
            foreach (string nextActId in actToIds)
            {
                WfActivityEntity nextActEntity = wfActivityEntitys.Find(p => p.ACT_ID == nextActId.ToGuid());

                //下一个节点是否是汇总
                if (nextActEntity.ACT_TYPE == WfActivityType.Sum.ToString())
                {
                    // Behind a Sum node, the steps to withdraw are those of the join's successors,
                    // because the join itself was recorded as done on submit. The Sum step itself
                    // is not changed.
                    string[] autoNextActIds = nextActEntity.ACT_TO.ToArrayStringRemoveEmpty(',');
                    foreach (string autoNextActivityId in autoNextActIds)
                    {
                        WfTaskStepEntity autoNextStepEntity = wfTaskStepProvider.FindEntity(executeModel.TaskId, autoNextActivityId.ToGuid());
                        if (autoNextStepEntity != null)
                        {
                            // A pending successor can be withdrawn. Any other status means someone
                            // has already acted on it, and the whole take back is refused.
                            if (autoNextStepEntity.ACT_STATUS == 0)
                            {
                                deleteStepIds.Add(autoNextStepEntity.STEP_ID);
                            }
                            else
                            {
                                resultModel.errcode = 0;
                                resultModel.message = "下一个步骤状态已处理,不可收回";
                                return resultModel;
                            }
                        }
                    }
                }
                else
                {
                    // Successors that have no step for this task, such as Diamond branches that
                    // were not chosen, are skipped.
                    WfTaskStepEntity nextStepEntity = wfTaskStepProvider.FindEntity(executeModel.TaskId, nextActId.ToGuid());
                    if (nextStepEntity != null)
                    {
                        if (nextStepEntity.ACT_STATUS == 0)
                        {
                            deleteStepIds.Add(nextStepEntity.STEP_ID);
                        }
                        else
                        {
                            resultModel.errcode = 0;
                            resultModel.message = "下一个步骤状态已处理,不可收回";
                            return resultModel;
                        }
                    }
                }
            }

            //删除下一步骤
            foreach (Guid stepId in deleteStepIds)
            {
                // UpdateTake is applied to each collected successor step. After that, the step
                // that was taken back is reopened.
                wfTaskStepProvider.UpdateTake(stepId);
            }

            //恢复当前步骤
            wfTaskStepProvider.UpdateUnDeal(stepEntity.STEP_ID);

            //更新任务当前步骤
            taskEntity.ACT_IDS = actEntity.ACT_ID.ToString();
            // The task points back at the taken-back activity alone, replacing whatever list of
            // next activities the submit wrote.
            taskEntity.ACT_NAMES = actEntity.ACT_NAME;
            wfTaskProvider.Update(taskEntity);

            resultModel.errcode = 1;
            resultModel.message = "收回成功";
            resultModel.data = executeModel.TaskId;
            return resultModel;
        }

        /// <summary>
        /// 退回处理
        /// </summary>
        /// <param name="executeModel"></param>
        /// <returns></returns>
        private WfResultModel executeBack(WfExecuteModel executeModel)
        {
            WfResultModel resultModel = new WfResultModel();

            //获任务
            WfTaskEntity taskEntity = wfTaskProvider.FindEntity(executeModel.TaskId);
            if (taskEntity == null)
            {
                resultModel.errcode = 0;
                resultModel.message = "未能找到当前任务";
                return resultModel;
            }

            //任务是否被废止
            if (taskEntity.TASK_STATUS.In(2, 3, 4))
            {
                resultModel.errcode = 0;
                resultModel.message = "当前任务被废止或暂停";
                return resultModel;
            }

            // StepId names the step that is being sent back. It must still be pending, with
            // ACT_STATUS 0.
            WfTaskStepEntity stepEntity = wfTaskStepProvider.FindEntity(executeModel.StepId);
            if (stepEntity == null)
            {
                resultModel.errcode = 0;
                resultModel.message = "未能找到当前任务步骤";
                return resultModel;
            }

            if (stepEntity.ACT_STATUS != 0)
            {
                resultModel.errcode = 0;
                resultModel.message = "当前任务步骤已处理";
                return resultModel;
            }

            // BackActIds is a comma-separated list of target activity ids chosen by the caller. An
            // empty value is refused before any step changes.
            if (executeModel.BackActIds.IsEmpty())
            {
                resultModel.errcode = 0;
                resultModel.message = "未知的退回步骤";
                return resultModel;
            }

            List<string> backActNames = new List<string>();

            string[] backActIds = executeModel.BackActIds.ToArrayStringRemoveEmpty(',');
            foreach (string backActId in backActIds)
            {
                // Each target gets a pending step through addNextTaskStep, either created new or
                // reused if one is already pending. The targets then become the task's current
                // activities.
                WfActivityEntity backActEntity = wfActivityEntitys.Find(p => p.ACT_ID == backActId.ToGuid());

                //创建下一个步骤
                addNextTaskStep(executeModel, backActEntity);

                backActNames.Add(backActEntity.ACT_NAME);
            }

            //更新当前步骤状态
            wfTaskStepProvider.UpdateBack(stepEntity.STEP_ID, executeModel.Note);

            //更新任务当前步骤
            taskEntity.ACT_IDS = executeModel.BackActIds.TrimEnd(',');
            // ACT_IDS takes the caller's string without its trailing commas, so "a,b," becomes
            // "a,b". ACT_NAMES comes from the matched activities in the same order.
            taskEntity.ACT_NAMES = String.Join(",", backActNames.ToArray());
            wfTaskProvider.Update(taskEntity);

            resultModel.errcode = 1;
            resultModel.message = "退回成功";
            resultModel.data = executeModel.TaskId;
            return resultModel;
        }
    }
}
