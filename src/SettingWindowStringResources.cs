namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl
{
    using System;
	
    /// <summary>String resources for Setting Window.</summary>
    public class SettingWindowStringResources
    {
        /// <summary>
        /// Text of Cancel button.
        /// </summary>
        public string btnCancel_Text
        { get; set; }

        /// <summary>
        /// Text of Help button.
        /// </summary>
        public string btnHelp_Text { get; set; }

        /// <summary>
        /// Text of OK button.
        /// </summary>
        public string btnOK_Text { get; set; }

        /// <summary>
        /// Text of Thumbnail(Ref) button.
        /// </summary>
        public string btnRef_Text { get; set; }

        /// <summary>
        /// Text of del button.
        /// </summary>
        public string btnDel_Text { get; set; }

        /// <summary>
        /// Text of Ren(Rename) button.
        /// </summary>
        public string btnRen_Text { get; set; }

        /// <summary>
        /// Text of "Reset" button in "On-Screen Buttons" tag.
        /// </summary>
        public string btnResetButtons_Text { get; set; }

        /// <summary>
        /// Text of "Reset" button in "General" tag.
        /// </summary>
        public string btnResetGeneral_Text { get; set; }

        /// <summary>
        /// Text of foreground checkbox.
        /// </summary>
        public string chkForegroud_Text { get; set; }

        /// <summary>
        /// Text of IEst(icon expansion when mouse over) checkbox.
        /// </summary>
        public string chkIEst_Text { get; set; }

        /// <summary>
        /// Text of Startup checkbox.
        /// </summary>
        public string chkStartup_Text { get; set; }

        /// <summary>
        /// Text of "Favorite in new tab" checkbox.
        /// </summary>
        public string chkOpensFavoriteInNewTab_Text { get; set; }

        /// <summary>
        /// Text of "Adjust IE Bounds" checkbox.
        /// </summary>
        public string chkAdjustIEBounds_Text { get; set; }

        /// <summary>
        /// Text of "Make thumbnail with background thread" checkbox.
        /// </summary>
        public string chkMakeWebThumbnailOnBackground_Text { get; set; }

        /// <summary>
        /// Text of chk_tooltap(tooltip) checkbox.
        /// </summary>
        public string chkIsToolBar_Text { get; set; }

        /// <summary>
        /// Text of leftEdgeRadioButton.
        /// </summary>
        public string LeftEdgeRadioButton_Text { get; set; }

        /// <summary>
        /// Text of rightEdgeRadioButton.
        /// </summary>
        public string RightEdgeRadioButton_Text { get; set; }

        /// <summary>
        /// 'Description' box title.
        /// </summary>
        public string DescriptionGroupBoxName { get; set; }

        /// <summary>
        /// Btn_box title.
        /// </summary>
        public string ApplicationSettingsGroupBoxName { get; set; }

        /// <summary>
        /// The text displayed in lblDialogText.
        /// </summary>
        public string lblDialogText_Text { get; set; }

        /// <summary>
        /// Start menu name.
        /// </summary>
        public string DescriptionLabel_Text { get; set; }

        /// <summary>
        /// Text to be display when a button don't have icon.
        /// </summary>
        public string NoApplicationName { get; set; }

        /// <summary>
        /// Window's title.
        /// </summary>
        public string this_Text { get; set; }

        /// <summary>
        /// Text of Title of the confirmation dialog box to delete buttons.
        /// </summary>
        public string askDeleteCaption_Text { get; set; }

        /// <summary>
        /// Text of the confirmation dialog box to delete buttons.
        /// </summary>
        public string askDelete_Text { get; set; }

        /// <summary>
        /// The text of registDialog title.
        /// </summary>
        public string registDialogText_Text { get; set; }
        
        /// <summary>
        /// Text of registFunctionRadioButton.
        /// </summary>
        public string registFunctionRadioButton_Text { get; set; }
        
        /// <summary>
        /// Text of registApplicationRadioButton.
        /// </summary>
        public string registApplicationRadioButton_Text { get; set; }

        /// <summary>
        /// Text of registOtherSoftButton.
        /// </summary>
        public string registOtherSoft_Text { get; set; }

        /// <summary>
        /// Text of registSoftPlaceLabel.
        /// </summary>
        public string registSoftPlace_Text { get; set; }

        /// <summary>
        /// Text of registSoftNameLabel.
        /// </summary>
        public string registSoftName_Text { get; set; }

        /// <summary>
        /// Text of registSoftOkButton.
        /// </summary>
        public string registSoftOkBtn_Text { get; set; }

        /// <summary>
        /// Text of registSoftCancelButton.
        /// </summary>
        public string registSoftCanBtn_Text { get; set; }

        /// <summary>
        /// Message when file not found.
        /// </summary>
        public string FileNotFoundMessage { get; set; }

        /// <summary>
        /// Message when shortcut specified by the user do not have a target.
        /// </summary>
        public string ShortcutTargetNotFoundMessage { get; set; }

        /// <summary>
        /// Message when registration of shortcut file is failed.
        /// </summary>
        public string CannotRegisterShortcutMessage { get; set; }

        /// <summary>
        /// renameSoftDialog title.
        /// </summary>
        public string renameSoftCaption_Text { get; set; }
        
        /// <summary>
        /// Text of renameSoftNameLabel.
        /// </summary>
        public string renameSoftName_Text { get; set; }
        
        /// <summary>
        /// Text of renameSoftOkButton.
        /// </summary>
        public string renameSoftOkBtn_Text { get; set; }

        /// <summary>
        /// Text of renameSoftCancelButton.
        /// </summary>
        public string renameSoftCanBtn_Text { get; set; }

        /// <summary>
        /// Filter of OpenFileDialog.
        /// </summary>
        public string OpenFileDialogFilter { get; set; }

        /// <summary>
        /// Subpath from exe folder to program data folder.
        /// </summary>
        public string ProgramFolderSubPath { get; set; }

        /// <summary>
        /// Shortcut file extension.
        /// ex: '.lnk'
        /// </summary>
        public string ShortcutFileExtension { get; set; }

        /// <summary>
        /// Exe file extension.
        /// ex: '.exe'
        /// </summary>
        public string ExeFileExtension { get; set; }

        /// <summary>
        /// URL extension.
        /// ex: '.url'
        /// </summary>
        public string UrlFileExtension { get; set; }
        
        /// <summary>
        /// Title of the message which warns when selecting application other than application list.
        /// </summary>
        public string SelectOtherApplicationWarningMessageTitle { get; set; }

        /// <summary>
        /// Message which warns when selecting application other than application list.
        /// </summary>
        public string SelectOtherApplicationWarningMessage { get; set; }

        /// <summary>
        /// Title of 'Application settings' tab.
        /// </summary>
        public string ApplicationSettingTabName { get; set; }

        /// <summary>
        /// Title of 'Button settings' tab.
        /// </summary>
        public string ButtonSettingTabName { get; set; }

        /// <summary>
        /// The upper description text which is shown at the bottom of the "Button Settings".
        /// </summary>
        public string ButtonSettingDescription1 { get; set; }

        /// <summary>
        /// The lower description text which is shown at the bottom of the "Button Settings"
        /// </summary>
        public string ButtonSettingDescription2 { get; set; }

        /// <summary>
        /// The file name of Help file.
        /// </summary>
        public string HelpFileName { get; set; }

        /// <summary>
        /// Version.
        /// </summary>
        public string Version { get; set; }
    }
}
