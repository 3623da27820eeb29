using Core.AccountService;
using Core.DealAccountServices.LoginService;
using ModelService;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Core.JobServices
{
    /// <summary>
    /// What the jobs of one page share: the run flags, the accounts with the page's pair of
    /// statuses, and the page's settings.
    /// </summary>
    public class JobFamily
    {
        public JobFamily(AccountStatusEnum waiting, AccountStatusEnum start)
        {
            Waiting = waiting;
            Start = start;
        }

        public bool isRun;
        public bool IsPause;
        internal volatile bool Stopping;

        public readonly List<AccountItem_Status> AccountList = new List<AccountItem_Status>();

        public readonly AccountStatusEnum Waiting;

        /// <summary>
        /// The status of the account the run starts at, or is working on.
        /// </summary>
        public readonly AccountStatusEnum Start;

        public Func<int> AccountDelay = () => 0;
        public Func<int> AccountSendNum = () => 1;
        public Func<int> SendDelay = () => 0;
        public Func<bool> IsLoop = () => false;
        public Func<EnumerationSelectMod> SelectMod = () => EnumerationSelectMod.Order;
    }

    /// <summary>
    /// The runner every job shares: each job is a subclass, called through the static members.
    /// A run logs each account in, does its work AccountSendNum times per account with the
    /// delays between, and can be paused, resumed and stopped.
    /// </summary>
    public abstract class JobRunner<TJob> where TJob : JobRunner<TJob>, new()
    {
        private static readonly TJob Job = new TJob();

        private readonly JobFamily family;
        private readonly string name;
        private readonly Func<List<GUIDstring>> messages;
        private readonly Random random = new Random();
        private int nextMessage;

        /// <param name="messages">The list the job sends from; null when it needs none.</param>
        protected JobRunner(JobFamily family, string name, Func<List<GUIDstring>> messages)
        {
            this.family = family;
            this.name = name;
            this.messages = messages;
        }

        public static event OutLog Outlog;

        public static event DelegateRunStatusChange RunStatusChange;

        public static void Start()
        {
            Job.StartRun();
        }

        public static void Stop()
        {
            if (Job.family.isRun)
            {
                Job.family.Stopping = true;
                Job.Log("正在停止" + Job.name);
            }
        }

        public static void Pause()
        {
            if (Job.family.isRun)
            {
                Job.family.IsPause = true;
                Job.Log(Job.name + "已暂停");
            }
        }

        public static void Resume()
        {
            Job.family.IsPause = false;
            Job.Log(Job.name + "继续运行");
        }

        /// <summary>
        /// One item of work on the logged-in account.
        /// </summary>
        /// <param name="message">The chosen message, or null when the job needs none.</param>
        /// <param name="index">Which item of this account, from 0.</param>
        protected abstract void Work(string message, int index);

        /// <summary>
        /// Waits while paused; ends the run when it is stopped.
        /// </summary>
        protected void Step()
        {
            while (family.IsPause && !family.Stopping)
            {
                Thread.Sleep(100);
            }
            if (family.Stopping)
            {
                throw new OperationCanceledException();
            }
        }

        protected void Log(string message)
        {
            Outlog?.Invoke(message);
        }

        private void StartRun()
        {
            lock (family)
            {
                if (family.isRun)
                {
                    Log("任务正在运行，请先停止");
                    return;
                }
                if (family.AccountList.Count == 0)
                {
                    Log("请先导入账号");
                    return;
                }
                if (messages != null && messages().Count == 0)
                {
                    Log("请先添加消息");
                    return;
                }
                family.isRun = true;
                family.IsPause = false;
                family.Stopping = false;
            }
            RunStatusChange?.Invoke(true);
            new Thread(Run) { IsBackground = true }.Start();
        }

        private void Run()
        {
            Log(name + "开始");
            try
            {
                nextMessage = 0;
                do
                {
                    var accounts = family.AccountList;
                    for (int i = Math.Max(0, accounts.FindIndex(t => t.Status == family.Start)); i < accounts.Count; i++)
                    {
                        Step();
                        var account = accounts[i];
                        accounts.ForEach(t => t.Status = t == account ? family.Start : family.Waiting);
                        RunAccount(account);
                        if (i < accounts.Count - 1 || family.IsLoop())
                        {
                            Delay(family.AccountDelay());
                        }
                    }
                    accounts.ForEach(t => t.Status = family.Waiting);
                }
                while (family.IsLoop());
                Log(name + "完成");
            }
            catch (OperationCanceledException)
            {
                Log(name + "已停止");
            }
            catch (Exception e)
            {
                Log(name + "出错：" + e.Message);
            }
            finally
            {
                family.isRun = false;
                family.IsPause = false;
                family.Stopping = false;
                RunStatusChange?.Invoke(false);
            }
        }

        private void RunAccount(AccountItem account)
        {
            Log(string.Format("账号{0}正在登录", account.UserName));
            if (!LoginService.Login(account))
            {
                Log(string.Format("账号{0}登录失败，跳过", account.UserName));
                return;
            }
            Log(string.Format("账号{0}登录成功", account.UserName));
            int count = family.AccountSendNum();
            for (int n = 0; n < count; n++)
            {
                if (n > 0)
                {
                    Delay(family.SendDelay());
                }
                Step();
                string message = NextMessage();
                Work(message, n);
                Log(string.Format("账号{0}：第{1}次{2}完成{3}", account.UserName, n + 1, name, message == null ? "" : "：" + message));
            }
        }

        /// <summary>
        /// Order walks the list in turn across accounts; Random draws one.
        /// </summary>
        private string NextMessage()
        {
            if (messages == null)
            {
                return null;
            }
            var list = messages();
            return family.SelectMod() == EnumerationSelectMod.Random ? list[random.Next(list.Count)].String : list[nextMessage++ % list.Count].String;
        }

        private void Delay(int seconds)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                Step();
                Thread.Sleep(100);
            }
        }
    }
}
