using System;
using System.Globalization;
using System.Windows.Data;
using WindowsBackUp.Models.BackupDataBase;

namespace WindowsBackUp.Views
{
	/// <summary>
	/// PlanType 0 shows nothing, 1 shows the time until the timed run, and 2 shows the runs left.
	/// Results are an int or an empty string.
	/// </summary>
	public class PlanRemainingTimeConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var plan = (value as TaskExecutePlanInfo);
			if (plan == null)
			{
				return string.Empty;
			}
			{
				switch (plan.PlanType)
				{
					case 0:
						return string.Empty;
					case 1:
						{
							var createTime = FileNameValidator.FromUnixSeconds(plan.CreateTime);//获取方法计划创建时间
							// TimedTimeType 0 is minutes, 1 hours and 2 days. Any other value uses
							// the creation time itself.
							switch (plan.TimedTimeType)
							{
								case 0:
									createTime = createTime.AddMinutes(plan.TimedPlanTime);
									break;
								case 1:
									createTime = createTime.AddHours(plan.TimedPlanTime);
									break;
								case 2:
									createTime = createTime.AddDays(plan.TimedPlanTime);
									break;
							}

							TimeSpan ts = createTime - DateTime.Now;
							if (ts < TimeSpan.Zero)//防止异常获取计划执行时间时间差异常
							{
								ts = TimeSpan.Zero;
							}
							// "Hours" gives whole hours, truncated. Any other parameter gives only
							// the minutes part, e.g. 2 h 35 m left gives 2 and 35.
							if (parameter.ToString() == "Hours")
							{
								return (int)ts.TotalHours;
							}
							return ts.Minutes;
						}
					case 2:
						{
							// Runs left = start count at creation + planned count − executed
							// count, floored at 0, e.g. 3 + 5 − 6 = 2. With no executed count, the
							// planned count alone is shown.
							int all = (plan.CreatedWindowsStartCount + plan.BehavePlanCount);//预计执行次数
							int zx = RegistryHelper.ReadRegistryInt();//总共执行次数
							if (zx > 0)
							{
								int sum = (all - zx);
								return ((sum > 0) ? sum : 0);
							}
							return plan.BehavePlanCount;//预计执行次数
						}
				}
			}
			return string.Empty;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Binding.DoNothing;
		}
	}
}
