/*
 * Backs a startup-settings dialog with an auto-start checkbox, a language list, and save and close
 * commands. Ticking or unticking the box goes through ApplyAutoStart. It asks for confirmation,
 * writes the auto-start config and puts the box back when the user declines. Picking a language
 * goes through NotifyLanguageChanged, which broadcasts the item and records its menu label. Both
 * steps and the save command write short on/off and language texts to an IniFile for a notice.
 * Saving rewrites the config with the current box state, writes both texts and shows a toast that
 * a one-shot timer hides a second later. The static isSaving flag blocks a second save and blocks
 * closing while a save is running.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using TS.Language;
using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;

using WindowsBackUp.Helper;
using WindowsBackUp.Models;
using WindowsBackUp.Models.Common;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Views;

/// <summary>
/// 设置框-设置页面Page的视图模型
/// </summary>
public sealed class StartupSettingsViewModel : BaseViewModel
{
    #region Properties

    /// <summary>
    /// 关闭窗口
    /// </summary>
    private EventHandler CloseWdProgressDelegate;
    /// <summary>
    /// 是否正在保存
    /// </summary>
    private static bool isSaving;
    /// <summary>
    /// 更新计时器
    /// </summary>
    private System.Timers.Timer updateTimer;
    /// <summary>
    /// 显示弹框
    /// </summary>
    private bool _isShowToastTips;
    /// <summary>
    /// 启动设置--勾选
    /// </summary>
    private bool _isCheckAutoStartSetting;
    /// <summary>
    /// 语言
    /// </summary>
    private List<LanguageItem> _languageList;
    /// <summary>
    /// 选中项
    /// </summary>
    private LanguageItem _selectedLanguageItem;

    /// <summary>
    /// 是否初始化
    /// </summary>
    private bool isInitialize;
    /// <summary>
    /// 语言变更
    /// </summary>
    private bool isLanguageInitialize;
    #endregion

    /// <summary>
    /// 静态构造函数
    /// </summary>
    static StartupSettingsViewModel()
    {

    }

    /// <summary>
    /// Starts from the saved state: the switch from [Settings] AutoStart in the client's
    /// lanconfig.ini, the language list from the language service with the current language
    /// selected. The fields are set directly, so no confirmation, ini write or language broadcast
    /// runs for these first values.
    /// </summary>
    public StartupSettingsViewModel()
    {
        _isCheckAutoStartSetting = AutoStartHelper.GetConfigInfo(AutoStartHelper.NewFrame, Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), Constant.ConfigFile));
        _languageList = LanguageService.Instance.Languages?.Select(info => new LanguageItem { Info = info }).ToList();
        _selectedLanguageItem = _languageList?.FirstOrDefault(CompareSelectedLanguage);
    }

    /// <summary>
    /// 添加窗口关闭事件
    /// </summary>
    /// <param name="action"></param>
    public void AddClosedHandler(EventHandler action)
    {
        // Adds without a lock. It reads the current delegate, builds a combined copy and publishes
        // it only if the field still holds what was read. Delegates are immutable, so a concurrent
        // add or remove only makes CompareExchange see a different value, and the loop retries
        // with it.
        EventHandler initHandler = CloseWdProgressDelegate;
        EventHandler compareHandler;

        do
        {
            compareHandler = initHandler;
            EventHandler alterHandler = (EventHandler)Delegate.Combine(compareHandler, action);
            // CompareExchange returns what was in the field. When that equals compareHandler, this
            // swap won and the loop ends.
            initHandler = System.Threading.Interlocked.CompareExchange(ref CloseWdProgressDelegate, alterHandler, compareHandler);
        }
        while (initHandler != compareHandler);
    }

    /// <summary>
    /// 移除窗口关闭事件
    /// </summary>
    /// <param name="action"></param>
    public void RemoveClosedHandler(EventHandler action)
    {
        // Same retry loop as AddClosedHandler, using Delegate.Remove. Removing the last handler
        // leaves the field null, which RaiseCloseEvent treats as nothing to call.
        EventHandler initHandler = CloseWdProgressDelegate;
        EventHandler compareHandler;

        do
        {
            compareHandler = initHandler;
            EventHandler alterHandler = (EventHandler)Delegate.Remove(compareHandler, action);
            initHandler = System.Threading.Interlocked.CompareExchange(ref CloseWdProgressDelegate, alterHandler, compareHandler);
        }
        while (initHandler != compareHandler);
    }

    /// <summary>
    /// 显示弹框
    /// </summary>
    public bool IsShowToastTips
    {
        get
        {
            return _isShowToastTips;
        }
        set
        {
            if (_isShowToastTips != value)
            {
                _isShowToastTips = value;

                RaisePropertyChanged(() => IsShowToastTips);
            }
        }
    }

    /// <summary>
    /// 启动设置--勾选
    /// </summary>
    public bool IsCheckAutoStartSetting
    {
        get
        {
            return _isCheckAutoStartSetting;
        }
        set
        {
            if (_isCheckAutoStartSetting != value)
            {
                // The field is stored before ApplyAutoStart runs. ApplyAutoStart reads it for its
                // usage log and writes it back when the user cancels the dialog.
                _isCheckAutoStartSetting = value;

                //设置自启动
                ApplyAutoStart(value);

                // Raised after ApplyAutoStart, so the binding receives the reverted value.
                // Example: ticking the box stores true, the user cancels, ApplyAutoStart resets
                // the field to false, and this notification sends false back to the checkbox.
                RaisePropertyChanged(() => IsCheckAutoStartSetting);
            }
        }
    }

    /// <summary>
    /// 语言
    /// </summary>
    public List<LanguageItem> LanguageItems
    {
        get
        {
            return _languageList;
        }
        set
        {
            if (_languageList != value)
            {
                _languageList = value;

                RaisePropertyChanged(() => LanguageItems);
            }
        }
    }

    /// <summary>
    /// 选中项
    /// </summary>
    public LanguageItem IsSelectedLanguageItem
    {
        get
        {
            return _selectedLanguageItem;
        }
        set
        {
            if (_selectedLanguageItem != value)
            {
                // Stored before the notification, so receivers that read IsSelectedLanguageItem
                // already see the new item.
                _selectedLanguageItem = value;

                //切换语言
                NotifyLanguageChanged(value);

                RaisePropertyChanged(() => IsSelectedLanguageItem);
            }
        }
    }

    /// <summary>
    /// 关闭窗口
    /// </summary>
    public DelegateCommand ExecuteCloseWindowsDialogCommand
    {
        get 
        { 
            // Each read builds a new command instance. Neither command holds state of its own.
            return new DelegateCommand(RaiseCloseEvent); 
        }
    }

    /// <summary>
    /// 是否启动自启
    /// </summary>
    public DelegateCommand ExecuteSaveStartSettingCommand
    {
        get
        {
            return new DelegateCommand(SaveStartSetting);
        }
    }

    /// <summary>
    /// 关闭窗口
    /// </summary>
    private void RaiseCloseEvent()
    {
        // Closing is refused while SaveStartSetting has the static isSaving flag set.
        if (isSaving)
        {
            return;
        }

        // The local copy means a handler removed on another thread between the null check and the
        // call cannot leave a null delegate to invoke.
        var temHandler = CloseWdProgressDelegate;
        if (temHandler == null)
        {
            return;
        }

        temHandler(this, System.EventArgs.Empty);
    }

    /// <summary>
    /// 是否启动自启
    /// </summary>
    private void SaveStartSetting()
    {
        try
        {
            if (isSaving)
            {
                return;
            }

            //新增框修改位置
            var ret = AutoStartHelper.SetConfigInfo(AutoStartHelper.NewFrame, Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), Constant.ConfigFile), IsCheckAutoStartSetting, 1);
            // The config file sits next to the entry assembly. If SetConfigInfo reports failure,
            // no ini text is written and no toast is shown.
            if (!ret)
            {
                return;
            }

            // isSaving is static, so every instance shares it. While set, it also blocks
            // RaiseCloseEvent until it is cleared below or in the catch.
            isSaving = true;

            IniFile toastIni = new IniFile(string.Empty);
            // A null IsSelectedLanguageItem throws here and lands in the catch, which clears
            // isSaving. A null title falls back to a fixed label.
            string menuContent = Localizer.Instance.MenuTitles[IsSelectedLanguageItem.Info.Name];
            if (menuContent == null)
            {
                menuContent = "语言";
            }
            string startUpContent;
            switch (IsCheckAutoStartSetting)
            {
                case true:
                    startUpContent = "自启：开";
                    break;
                default:
                    startUpContent = "自启：关";
                    break;
            }
            toastIni.SetKeyValue("蕞靓备份", "MenuContent", menuContent);
            toastIni.SetKeyValue("蕞靓备份", "StartUpContent", startUpContent);
            toastIni.Save();

            // Cleared before the toast, so a close request during the toast's second is accepted.
            isSaving = false;

            //保存提示
            ShowToastTips();
        }
        catch (System.Exception ex)
        {
            logger.Info("保存启动设置属性失败: " + ex.Message);

            isSaving = false;
        }
    }

    /// <summary>
    /// 是否自启动
    /// </summary> 
    public void ApplyAutoStart(bool isAutoStart)
    {
        try
        {
            // While isInitialize is true, the setter only stores the value: no dialog, no config
            // write and no usage log.
            if (isInitialize)
            {
                return;
            }

            if (isAutoStart)
            {
                //首页配置启动
                if (DialogService.ShowSizedConfirm(Localizer.GetString("core_status_execute_bring_up_setting_operation_when_shutting_down_title"), 
                                    Localizer.GetString("core_status_install_or_uninstall_main_function_confim_title"),
                                    Localizer.GetString("core_status_install_or_uninstall_main_function_Text_left_menu_button"),
                                    Localizer.GetString("core_status_install_or_uninstall_main_function_Text_right_menu_button"),
                                    MessageLevel.Warning, true, false, 600, 468))
                {      
                   // Confirmed path: writes the enabled state to the config beside the entry
                   // assembly, then calls AutoStartHelper.CreateTask whether or not that write
                   // succeeded.
                   var ret= AutoStartHelper.SetConfigInfo(AutoStartHelper.NewFrame, Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), Constant.ConfigFile), true, 1);
                    if (!ret)
                    {
                        logger.Info(Language.core_status_sturtup_setting_operation_failed);
                    }
                    AutoStartHelper.CreateTask();

                    if (!ret)
                    {
                        logger.Info(Language.core_status_sturtup_setting_operation_failed);
                    }

                    IniFile toastIni = new IniFile(string.Empty);
                    toastIni.SetKeyValue("蕞靓备份", "StartUpContent", "自启：开");
                    toastIni.Save();
                }
                else
                {
                    // Declined path: the backing field is set back directly rather than through
                    // the setter, so ApplyAutoStart is not entered again. The calling setter then
                    // raises PropertyChanged with this reverted value.
                    _isCheckAutoStartSetting = false;
                }
            }
            else
            {
                //首页配置启动
                if (DialogService.ShowSizedConfirm(string.Empty,
                                    Localizer.GetString("core_status_install_or_uninstall_main_function_confim_title"),
                                    Localizer.GetString("core_status_install_or_uninstall_main_function_Text_left_menu_button"),
                                    Localizer.GetString("core_status_install_or_uninstall_main_function_confim_text"),
                                    MessageLevel.Warning, true, false, 600, 468))
                {                    
                    // Mirrors the enable path but writes false and does not call CreateTask.
                    var ret = AutoStartHelper.SetConfigInfo(AutoStartHelper.NewFrame, Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), Constant.ConfigFile), false, 1);
                    if (!ret)
                    {
                        logger.Info(Language.core_status_sturtup_setting_operation_failed);
                    }

                    IniFile toastIni = new IniFile(string.Empty);
                    toastIni.SetKeyValue("蕞靓备份", "StartUpContent", "自启：关");
                    toastIni.Save();
                }
                else
                {
                    _isCheckAutoStartSetting = true;
                }
            }

            // Success means the field still equals the requested state, so a declined dialog is
            // logged as failure. Example: request true, user cancels, field becomes false, and the
            // failure text is logged.
            AppLogger2.LogUsage(UsageEventType.Behavior, UiEventType.AutoStart, (isAutoStart ? "到开" : "从开") + "-勾选" + "," + (isAutoStart == _isCheckAutoStartSetting ? "成功 " : "失败 "));
        }
        catch (Exception ex)
        {
            // Exceptions from the dialog, the config write or the ini save end here. The field
            // keeps whatever value it had when the exception was thrown.
            AppLogger2.LogUsage(UsageEventType.Behavior, UiEventType.AutoStart, (isAutoStart ? "到开" : "从开") + "-勾选" + "-异常 ");
            logger.Info(Language.core_status_setting_windowsdialog_configure_secure_downloadfile_error + ex.Message);
        }
    }

    /// <summary>
    /// 改变语言
    /// </summary>
    /// <param name="item"></param>
    public void NotifyLanguageChanged(LanguageItem item)
    {
        try
        {
            if (isLanguageInitialize)
            {
                return;
            }
            // The broadcast with the ChangeMenuLan token comes before the ini write, so a failure
            // writing the notice text does not stop the language switch. A null item throws on the
            // title lookup below and is only logged.
            Messenger.Default.Send(item, MsgType.ChangeMenuLan);

            IniFile toastIni = new IniFile(string.Empty);
            string menuContent = Localizer.Instance.MenuTitles[item.Info.Name];
            if (menuContent == null)
            {
                menuContent = "语言";
            }

            toastIni.SetKeyValue("蕞靓备份", "MenuContent", menuContent);
            toastIni.Save();
        }
        catch (System.Exception ex)
        {
            logger.Info(Language.core_status_setting_windowsdialog_execution_failed + ex.Message);
        }
    }

    /// <summary>
    /// 切换界面模式，弹框提示
    /// </summary>
    protected void ShowToastTips()
    {
        // Shows the toast, then arms a one-shot timer that is created once and reused.
        IsShowToastTips = true;

        if (updateTimer == null)
        {
            updateTimer = new System.Timers.Timer();
            updateTimer.AutoReset = false;
            updateTimer.Elapsed += OnTimerElapsed;
            updateTimer.Interval = 1000;
            updateTimer.Enabled = true;
            updateTimer.Start();
        }
        else
        {
            // Stop then Start restarts the countdown, so repeated saves keep the toast visible
            // until one second after the last one.
            updateTimer.Stop();
            updateTimer.Start();
        }
    }

    /// <summary>
    /// 比较选中语言
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    private bool CompareSelectedLanguage(LanguageItem item)
    {
        // Compares by reference, so an item whose Info is a distinct but equal object gives false.
        return ReferenceEquals(item.Info, Language.LanguageInfo);
    }

    /// <summary>
    /// 切换界面模式，倒计时计时器函数(弹框退出)
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        // System.Timers.Timer raises Elapsed on a thread-pool thread, so this change notification
        // is raised off the UI thread.
        IsShowToastTips = false;
    }
}
