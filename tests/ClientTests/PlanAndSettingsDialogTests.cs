using System;
using System.IO;
using System.Reflection;
using System.Windows.Input;
using WindowsBackUp.Helper;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Views;
using Xunit;

namespace ClientTests
{
    /// <summary>
    /// The plan dialog's view model as DetailsWindow makes it for a task being created
    /// (ShowCommonDialog(-1, true)), read back the way BackupViewModel reads its result; and the
    /// settings dialog's view model as InfoWindow makes it.
    /// </summary>
    public class PlanAndSettingsDialogTests
    {
        private static TaskExecutePlanInfo ConfirmNewTaskPlan(BackupPlanDialogViewModel viewModel, out bool closed)
        {
            bool wasClosed = false;
            viewModel.AddCloseHandler((sender, e) => wasClosed = true);
            ((ICommand)viewModel.ConfirmCommand).Execute(null);
            closed = wasClosed;
            Assert.True(viewModel.Result.DialogResult);
            // BackupViewModel keeps string.Format("{0}", ResultData) and parses it when it creates the task.
            return SerializableHelper.DerializeJson<TaskExecutePlanInfo>(string.Format("{0}", viewModel.Result.ResultData));
        }

        [Fact]
        public void ConfirmedTimedPlanIsHandedBackAsThePlanJson()
        {
            var viewModel = new BackupPlanDialogViewModel(-1L, true)
            {
                PlanType = FileBackupPlanType.Timing,
                TimingValue = "3",
                TimingUnit = 2,
            };
            long before = TimeConverter.GetNativeTimestampFromDateTime(DateTime.UtcNow);

            var plan = ConfirmNewTaskPlan(viewModel, out bool closed);

            Assert.True(closed);
            Assert.Equal(1, plan.PlanType);
            Assert.Equal(3L, plan.TimedPlanTime);
            Assert.Equal(2, plan.TimedTimeType);
            Assert.InRange(plan.CreateTime, before, before + 60);
            Assert.False(plan.IsDeleted);
            Assert.False(plan.IsOpenAutoClean);
        }

        [Fact]
        public void ConfirmedBootCountPlanCarriesCountAndRetention()
        {
            var viewModel = new BackupPlanDialogViewModel(-1L, true)
            {
                PlanType = FileBackupPlanType.Behavior,
                BehaviorCount = "5",
                AutoClean = true,
                RetainCount = "4",
            };

            var plan = ConfirmNewTaskPlan(viewModel, out bool closed);

            Assert.True(closed);
            Assert.Equal(2, plan.PlanType);
            Assert.Equal(5, plan.BehavePlanCount);
            Assert.Equal(0L, plan.TimedPlanTime);
            Assert.True(plan.IsOpenAutoClean);
            Assert.Equal(4, plan.CleanRetainMaxCount);
            Assert.False(plan.IsDeleted);
        }

        [Fact]
        public void InvalidIntervalIsRefusedWithPlanValidatorsMessage()
        {
            var viewModel = new BackupPlanDialogViewModel(-1L, true)
            {
                PlanType = FileBackupPlanType.Timing,
                TimingValue = "0",
            };
            bool closed = false;
            viewModel.AddCloseHandler((sender, e) => closed = true);

            ((ICommand)viewModel.ConfirmCommand).Execute(null);

            Assert.False(closed);
            Assert.False(viewModel.Result.DialogResult);
            Assert.Equal(LanguageManager.Translate(PlanValidator.TimingInvalidKey), viewModel.ValidationMessage);
        }

        [Fact]
        public void SettingsStartFromTheIniAutoStartAndTheCurrentLanguage()
        {
            // The view model reads lanconfig.ini beside the entry assembly (the test runner here).
            string ini = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "lanconfig.ini");
            try
            {
                File.WriteAllText(ini, "[Settings]\r\nAutoStart=True\r\n");
                var on = new StartupSettingsViewModel();
                File.WriteAllText(ini, "[Settings]\r\nAutoStart=False\r\n");
                var off = new StartupSettingsViewModel();

                Assert.True(on.IsCheckAutoStartSetting);
                Assert.False(off.IsCheckAutoStartSetting);
                Assert.Same(LanguageManager.Instance.LanguageInfo, on.IsSelectedLanguageItem.Info);
                Assert.Contains(on.IsSelectedLanguageItem, on.LanguageItems);
            }
            finally
            {
                File.Delete(ini);
            }
        }
    }
}
