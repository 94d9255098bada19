namespace SerialMonitor
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.ComboBox cmbComPort;
        private System.Windows.Forms.ComboBox cmbBaudRate;
        private System.Windows.Forms.ComboBox cmbDataBits;
        private System.Windows.Forms.ComboBox cmbStopBits;
        private System.Windows.Forms.ComboBox cmbParity;
        private System.Windows.Forms.Button btnConnect;
        private System.Windows.Forms.Button btnRefresh;
        private System.Windows.Forms.RichTextBox txtLog;
        private System.Windows.Forms.TextBox txtSend;
        private System.Windows.Forms.Button btnSend;
        private System.Windows.Forms.Button btnClearLog;
        private System.Windows.Forms.Button btnSaveLog;
        private System.Windows.Forms.CheckBox chkAutoConnect;
        private System.Windows.Forms.CheckBox chkAutoSplit;
        private System.Windows.Forms.CheckBox chkAutoSave;
        private System.Windows.Forms.CheckBox chkAppendCR;
        private System.Windows.Forms.CheckBox chkAppendLF;
        private System.Windows.Forms.CheckBox chkClearOnSend;
        private System.Windows.Forms.CheckBox chkSendOnEnter;
        private System.Windows.Forms.CheckBox chkHexDisplay;
        private System.Windows.Forms.ComboBox cmbDelimiter;
        private System.Windows.Forms.TextBox txtCustomDelimiter;
        private System.Windows.Forms.TextBox txtLogPath;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Label lblComPort;
        private System.Windows.Forms.Label lblBaudRate;
        private System.Windows.Forms.Label lblDataBits;
        private System.Windows.Forms.Label lblStopBits;
        private System.Windows.Forms.Label lblParity;
        private System.Windows.Forms.Label lblDelimiter;
        private System.Windows.Forms.Label lblCustomDelimiter;
        private System.Windows.Forms.Label lblLogPath;
        private System.Windows.Forms.GroupBox grpConnection;
        private System.Windows.Forms.GroupBox grpReceive;    
        private System.Windows.Forms.GroupBox grpSend;   
        private System.Windows.Forms.GroupBox grpLog;    
        private System.Windows.Forms.GroupBox grpAI;    

        // AI Display Controls
        private System.Windows.Forms.Label lblAISummary;
        private System.Windows.Forms.TextBox txtAISummary;
        private System.Windows.Forms.Label lblAIPatterns;
        private System.Windows.Forms.ListBox lstAIPatterns;
        private System.Windows.Forms.Label lblAIAssessment;
        private System.Windows.Forms.TextBox txtAIAssessment;
        private System.Windows.Forms.Label lblAIHealth;
        private System.Windows.Forms.Label lblAIHealthValue;
        private System.Windows.Forms.Label lblAIRecommendations;
        private System.Windows.Forms.ListBox lstAIRecommendations;
        private System.Windows.Forms.Button btnAnalyzeNow;
        private System.Windows.Forms.CheckBox chkEnableAI;
        private System.Windows.Forms.TextBox txtDecoded;
        private System.Windows.Forms.Label lblDecoded;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.cmbComPort = new System.Windows.Forms.ComboBox();
            this.cmbBaudRate = new System.Windows.Forms.ComboBox();
            this.cmbDataBits = new System.Windows.Forms.ComboBox();
            this.cmbStopBits = new System.Windows.Forms.ComboBox();
            this.cmbParity = new System.Windows.Forms.ComboBox();
            this.btnConnect = new System.Windows.Forms.Button();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.txtLog = new System.Windows.Forms.RichTextBox();
            this.txtSend = new System.Windows.Forms.TextBox();
            this.btnSend = new System.Windows.Forms.Button();
            this.btnClearLog = new System.Windows.Forms.Button();
            this.btnSaveLog = new System.Windows.Forms.Button();
            this.chkAutoConnect = new System.Windows.Forms.CheckBox();
            this.chkAutoSplit = new System.Windows.Forms.CheckBox();
            this.chkAutoSave = new System.Windows.Forms.CheckBox();
            this.chkAppendCR = new System.Windows.Forms.CheckBox();
            this.chkAppendLF = new System.Windows.Forms.CheckBox();
            this.chkClearOnSend = new System.Windows.Forms.CheckBox();
            this.chkSendOnEnter = new System.Windows.Forms.CheckBox();
            this.cmbDelimiter = new System.Windows.Forms.ComboBox();
            this.txtCustomDelimiter = new System.Windows.Forms.TextBox();
            this.txtLogPath = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.lblStatus = new System.Windows.Forms.Label();
            this.lblDecoded = new System.Windows.Forms.Label();
            this.txtDecoded = new System.Windows.Forms.TextBox();
            this.lblComPort = new System.Windows.Forms.Label();
            this.lblBaudRate = new System.Windows.Forms.Label();
            this.lblDataBits = new System.Windows.Forms.Label();
            this.lblStopBits = new System.Windows.Forms.Label();
            this.lblParity = new System.Windows.Forms.Label();
            this.lblDelimiter = new System.Windows.Forms.Label();
            this.lblCustomDelimiter = new System.Windows.Forms.Label();
            this.lblLogPath = new System.Windows.Forms.Label();
            this.grpConnection = new System.Windows.Forms.GroupBox();
            this.grpReceive = new System.Windows.Forms.GroupBox();
            this.grpSend = new System.Windows.Forms.GroupBox();
            this.grpLog = new System.Windows.Forms.GroupBox();
            this.grpAI = new System.Windows.Forms.GroupBox();
            this.chkEnableAI = new System.Windows.Forms.CheckBox();
            this.btnAnalyzeNow = new System.Windows.Forms.Button();
            this.lblAISummary = new System.Windows.Forms.Label();
            this.txtAISummary = new System.Windows.Forms.TextBox();
            this.lblAIPatterns = new System.Windows.Forms.Label();
            this.lstAIPatterns = new System.Windows.Forms.ListBox();
            this.lblAIAssessment = new System.Windows.Forms.Label();
            this.txtAIAssessment = new System.Windows.Forms.TextBox();
            this.lblAIHealth = new System.Windows.Forms.Label();
            this.lblAIHealthValue = new System.Windows.Forms.Label();
            this.lblAIRecommendations = new System.Windows.Forms.Label();
            this.lstAIRecommendations = new System.Windows.Forms.ListBox();
            this.grpConnection.SuspendLayout();
            this.grpReceive.SuspendLayout();
            this.grpSend.SuspendLayout();
            this.grpLog.SuspendLayout();
            this.grpAI.SuspendLayout();
            this.SuspendLayout();

            // chkEnableAI
            this.chkEnableAI.AutoSize = true;
            this.chkEnableAI.Location = new System.Drawing.Point(15, 25);
            this.chkEnableAI.Name = "chkEnableAI";
            this.chkEnableAI.Size = new System.Drawing.Size(113, 17);
            this.chkEnableAI.TabIndex = 0;
            this.chkEnableAI.Text = "Enable AI Analysis";
            this.chkEnableAI.UseVisualStyleBackColor = true;
            this.chkEnableAI.Checked = true;
            this.chkEnableAI.CheckState = System.Windows.Forms.CheckState.Checked;

            // btnAnalyzeNow
            this.btnAnalyzeNow.Location = new System.Drawing.Point(230, 20);
            this.btnAnalyzeNow.Name = "btnAnalyzeNow";
            this.btnAnalyzeNow.Size = new System.Drawing.Size(105, 25);
            this.btnAnalyzeNow.TabIndex = 1;
            this.btnAnalyzeNow.Text = "Analyze Now";
            this.btnAnalyzeNow.UseVisualStyleBackColor = true;
            this.btnAnalyzeNow.Click += new System.EventHandler(this.btnAnalyzeNow_Click);

            // lblAISummary
            this.lblAISummary.AutoSize = true;
            this.lblAISummary.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblAISummary.Location = new System.Drawing.Point(15, 55);
            this.lblAISummary.Name = "lblAISummary";
            this.lblAISummary.Size = new System.Drawing.Size(61, 13);
            this.lblAISummary.TabIndex = 2;
            this.lblAISummary.Text = "Summary:";

            // txtAISummary
            this.txtAISummary.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.txtAISummary.BackColor = System.Drawing.Color.White;
            this.txtAISummary.Location = new System.Drawing.Point(15, 75);
            this.txtAISummary.Multiline = true;
            this.txtAISummary.Name = "txtAISummary";
            this.txtAISummary.ReadOnly = true;
            this.txtAISummary.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtAISummary.Size = new System.Drawing.Size(320, 60);
            this.txtAISummary.TabIndex = 3;
            this.txtAISummary.Text = "Waiting for data...";

            // lblAIPatterns
            this.lblAIPatterns.AutoSize = true;
            this.lblAIPatterns.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblAIPatterns.Location = new System.Drawing.Point(15, 145);
            this.lblAIPatterns.Name = "lblAIPatterns";
            this.lblAIPatterns.Size = new System.Drawing.Size(114, 13);
            this.lblAIPatterns.TabIndex = 4;
            this.lblAIPatterns.Text = "Detected Patterns:";

            // lstAIPatterns
            this.lstAIPatterns.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.lstAIPatterns.FormattingEnabled = true;
            this.lstAIPatterns.Location = new System.Drawing.Point(15, 165);
            this.lstAIPatterns.Name = "lstAIPatterns";
            this.lstAIPatterns.Size = new System.Drawing.Size(320, 95);
            this.lstAIPatterns.TabIndex = 5;

            // lblAIAssessment
            this.lblAIAssessment.AutoSize = true;
            this.lblAIAssessment.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblAIAssessment.Location = new System.Drawing.Point(15, 270);
            this.lblAIAssessment.Name = "lblAIAssessment";
            this.lblAIAssessment.Size = new System.Drawing.Size(121, 13);
            this.lblAIAssessment.TabIndex = 6;
            this.lblAIAssessment.Text = "System Assessment:";

            // txtAIAssessment
            this.txtAIAssessment.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.txtAIAssessment.BackColor = System.Drawing.Color.White;
            this.txtAIAssessment.Location = new System.Drawing.Point(15, 290);
            this.txtAIAssessment.Multiline = true;
            this.txtAIAssessment.Name = "txtAIAssessment";
            this.txtAIAssessment.ReadOnly = true;
            this.txtAIAssessment.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtAIAssessment.Size = new System.Drawing.Size(320, 80);
            this.txtAIAssessment.TabIndex = 7;

            // lblAIHealth
            this.lblAIHealth.AutoSize = true;
            this.lblAIHealth.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblAIHealth.Location = new System.Drawing.Point(15, 380);
            this.lblAIHealth.Name = "lblAIHealth";
            this.lblAIHealth.Size = new System.Drawing.Size(88, 13);
            this.lblAIHealth.TabIndex = 8;
            this.lblAIHealth.Text = "Health Status:";

            // lblAIHealthValue
            this.lblAIHealthValue.AutoSize = true;
            this.lblAIHealthValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.lblAIHealthValue.ForeColor = System.Drawing.Color.Gray;
            this.lblAIHealthValue.Location = new System.Drawing.Point(110, 379);
            this.lblAIHealthValue.Name = "lblAIHealthValue";
            this.lblAIHealthValue.Size = new System.Drawing.Size(66, 15);
            this.lblAIHealthValue.TabIndex = 9;
            this.lblAIHealthValue.Text = "Unknown";

            // lblAIRecommendations
            this.lblAIRecommendations.AutoSize = true;
            this.lblAIRecommendations.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblAIRecommendations.Location = new System.Drawing.Point(15, 405);
            this.lblAIRecommendations.Name = "lblAIRecommendations";
            this.lblAIRecommendations.Size = new System.Drawing.Size(114, 13);
            this.lblAIRecommendations.TabIndex = 10;
            this.lblAIRecommendations.Text = "Recommendations:";

            // lstAIRecommendations
            this.lstAIRecommendations.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.lstAIRecommendations.FormattingEnabled = true;
            this.lstAIRecommendations.Location = new System.Drawing.Point(15, 425);
            this.lstAIRecommendations.Name = "lstAIRecommendations";
            this.lstAIRecommendations.Size = new System.Drawing.Size(320, 186);
            this.lstAIRecommendations.TabIndex = 11;

            // Connection Group
            this.grpConnection.Controls.Add(this.lblDecoded);
            this.grpConnection.Controls.Add(this.txtDecoded);
            this.grpConnection.Controls.Add(this.lblComPort);
            this.grpConnection.Controls.Add(this.cmbComPort);
            this.grpConnection.Controls.Add(this.btnRefresh);
            this.grpConnection.Controls.Add(this.lblBaudRate);
            this.grpConnection.Controls.Add(this.cmbBaudRate);
            this.grpConnection.Controls.Add(this.lblDataBits);
            this.grpConnection.Controls.Add(this.cmbDataBits);
            this.grpConnection.Controls.Add(this.lblStopBits);
            this.grpConnection.Controls.Add(this.cmbStopBits);
            this.grpConnection.Controls.Add(this.lblParity);
            this.grpConnection.Controls.Add(this.cmbParity);
            this.grpConnection.Controls.Add(this.chkAutoConnect);
            this.grpConnection.Controls.Add(this.btnConnect);
            this.grpConnection.Controls.Add(this.lblStatus);
            this.grpConnection.Location = new System.Drawing.Point(12, 12);
            this.grpConnection.Name = "grpConnection";
            this.grpConnection.Size = new System.Drawing.Size(300, 280);
            this.grpConnection.TabIndex = 0;
            this.grpConnection.TabStop = false;
            this.grpConnection.Text = "Connection Settings";

            // Receive Settings Group
            this.grpReceive.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.grpReceive.Controls.Add(this.chkAutoSplit);
            this.grpReceive.Controls.Add(this.lblDelimiter);
            this.grpReceive.Controls.Add(this.cmbDelimiter);
            this.grpReceive.Controls.Add(this.lblCustomDelimiter);
            this.grpReceive.Controls.Add(this.txtCustomDelimiter);
            this.grpReceive.Location = new System.Drawing.Point(320, 12);
            this.grpReceive.Name = "grpReceive";
            this.grpReceive.Size = new System.Drawing.Size(300, 140);
            this.grpReceive.TabIndex = 1;
            this.grpReceive.TabStop = false;
            this.grpReceive.Text = "Receive Settings";

            // Send Settings Group
            this.grpSend.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.grpSend.Controls.Add(this.txtSend);
            this.grpSend.Controls.Add(this.btnSend);
            this.grpSend.Controls.Add(this.chkAppendCR);
            this.grpSend.Controls.Add(this.chkAppendLF);
            this.grpSend.Controls.Add(this.chkClearOnSend);
            this.grpSend.Controls.Add(this.chkSendOnEnter);
            this.grpSend.Location = new System.Drawing.Point(320, 158);
            this.grpSend.Name = "grpSend";
            this.grpSend.Size = new System.Drawing.Size(300, 134);
            this.grpSend.TabIndex = 2;
            this.grpSend.TabStop = false;
            this.grpSend.Text = "Send Settings";

            // Log Group
            this.grpLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.grpLog.Controls.Add(this.txtLog);
            this.grpLog.Controls.Add(this.btnClearLog);
            this.grpLog.Controls.Add(this.btnSaveLog);
            this.grpLog.Controls.Add(this.chkAutoSave);
            this.grpLog.Controls.Add(this.lblLogPath);
            this.grpLog.Controls.Add(this.txtLogPath);
            this.grpLog.Controls.Add(this.btnBrowse);
            this.grpLog.Location = new System.Drawing.Point(12, 298);
            this.grpLog.Name = "grpLog";
            this.grpLog.Size = new System.Drawing.Size(608, 340);
            this.grpLog.TabIndex = 3;
            this.grpLog.TabStop = false;
            this.grpLog.Text = "Message Log";

            // AI Analysis Group
            this.grpAI.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.grpAI.Controls.Add(this.chkEnableAI);
            this.grpAI.Controls.Add(this.btnAnalyzeNow);
            this.grpAI.Controls.Add(this.lblAISummary);
            this.grpAI.Controls.Add(this.txtAISummary);
            this.grpAI.Controls.Add(this.lblAIPatterns);
            this.grpAI.Controls.Add(this.lstAIPatterns);
            this.grpAI.Controls.Add(this.lblAIAssessment);
            this.grpAI.Controls.Add(this.txtAIAssessment);
            this.grpAI.Controls.Add(this.lblAIHealth);
            this.grpAI.Controls.Add(this.lblAIHealthValue);
            this.grpAI.Controls.Add(this.lblAIRecommendations);
            this.grpAI.Controls.Add(this.lstAIRecommendations);
            this.grpAI.Location = new System.Drawing.Point(640, 12);
            this.grpAI.Name = "grpAI";
            this.grpAI.Size = new System.Drawing.Size(350, 626);
            this.grpAI.TabIndex = 4;
            this.grpAI.TabStop = false;
            this.grpAI.Text = "AI Diagnostic Assistant";

            // cmbComPort
            this.cmbComPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbComPort.FormattingEnabled = true;
            this.cmbComPort.Location = new System.Drawing.Point(15, 45);
            this.cmbComPort.Name = "cmbComPort";
            this.cmbComPort.Size = new System.Drawing.Size(120, 21);
            this.cmbComPort.TabIndex = 1;
            this.cmbComPort.SelectedIndexChanged += new System.EventHandler(this.cmbComPort_SelectedIndexChanged);

            // cmbBaudRate
            this.cmbBaudRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBaudRate.FormattingEnabled = true;
            this.cmbBaudRate.Location = new System.Drawing.Point(174, 44);
            this.cmbBaudRate.Name = "cmbBaudRate";
            this.cmbBaudRate.Size = new System.Drawing.Size(120, 21);
            this.cmbBaudRate.TabIndex = 4;
            this.cmbBaudRate.SelectedIndexChanged += new System.EventHandler(this.cmbBaudRate_SelectedIndexChanged);

            // cmbDataBits
            this.cmbDataBits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDataBits.FormattingEnabled = true;
            this.cmbDataBits.Location = new System.Drawing.Point(15, 93);
            this.cmbDataBits.Name = "cmbDataBits";
            this.cmbDataBits.Size = new System.Drawing.Size(53, 21);
            this.cmbDataBits.TabIndex = 6;

            // cmbStopBits
            this.cmbStopBits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbStopBits.FormattingEnabled = true;
            this.cmbStopBits.Location = new System.Drawing.Point(74, 93);
            this.cmbStopBits.Name = "cmbStopBits";
            this.cmbStopBits.Size = new System.Drawing.Size(52, 21);
            this.cmbStopBits.TabIndex = 8;

            // cmbParity
            this.cmbParity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbParity.FormattingEnabled = true;
            this.cmbParity.Location = new System.Drawing.Point(132, 93);
            this.cmbParity.Name = "cmbParity";
            this.cmbParity.Size = new System.Drawing.Size(55, 21);
            this.cmbParity.TabIndex = 10;

            // btnConnect
            this.btnConnect.BackColor = System.Drawing.Color.LightGreen;
            this.btnConnect.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
            this.btnConnect.Location = new System.Drawing.Point(15, 118);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(265, 35);
            this.btnConnect.TabIndex = 12;
            this.btnConnect.Text = "Connect";
            this.btnConnect.UseVisualStyleBackColor = false;
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);

            // chkAutoConnect
            this.chkAutoConnect.AutoSize = true;
            this.chkAutoConnect.Location = new System.Drawing.Point(194, 95);
            this.chkAutoConnect.Name = "chkAutoConnect";
            this.chkAutoConnect.Size = new System.Drawing.Size(91, 17);
            this.chkAutoConnect.TabIndex = 11;
            this.chkAutoConnect.Text = "Auto-Connect";
            this.chkAutoConnect.UseVisualStyleBackColor = true;

            // lblStatus
            this.lblStatus.AutoSize = true;
            this.lblStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.lblStatus.ForeColor = System.Drawing.Color.Red;
            this.lblStatus.Location = new System.Drawing.Point(15, 156);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(142, 15);
            this.lblStatus.TabIndex = 13;
            this.lblStatus.Text = "Status: Disconnected";

            // lblDecoded
            this.lblDecoded.AutoSize = true;
            this.lblDecoded.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.lblDecoded.Location = new System.Drawing.Point(15, 171);
            this.lblDecoded.Name = "lblDecoded";
            this.lblDecoded.Size = new System.Drawing.Size(125, 15);
            this.lblDecoded.TabIndex = 14;
            this.lblDecoded.Text = "Decoded Protocol:";

            // txtDecoded
            this.txtDecoded.BackColor = System.Drawing.Color.Black;
            this.txtDecoded.Font = new System.Drawing.Font("Consolas", 9F);
            this.txtDecoded.ForeColor = System.Drawing.Color.Lime;
            this.txtDecoded.Location = new System.Drawing.Point(15, 191);
            this.txtDecoded.Multiline = true;
            this.txtDecoded.Name = "txtDecoded";
            this.txtDecoded.ReadOnly = true;
            this.txtDecoded.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtDecoded.Size = new System.Drawing.Size(270, 80);
            this.txtDecoded.TabIndex = 15;
            this.txtDecoded.Text = "Waiting for protocol data...";

            // lblComPort
            this.lblComPort.AutoSize = true;
            this.lblComPort.Location = new System.Drawing.Point(15, 25);
            this.lblComPort.Name = "lblComPort";
            this.lblComPort.Size = new System.Drawing.Size(56, 13);
            this.lblComPort.TabIndex = 0;
            this.lblComPort.Text = "COM Port:";

            // lblBaudRate
            this.lblBaudRate.AutoSize = true;
            this.lblBaudRate.Location = new System.Drawing.Point(180, 26);
            this.lblBaudRate.Name = "lblBaudRate";
            this.lblBaudRate.Size = new System.Drawing.Size(61, 13);
            this.lblBaudRate.TabIndex = 3;
            this.lblBaudRate.Text = "Baud Rate:";

            // lblDataBits
            this.lblDataBits.AutoSize = true;
            this.lblDataBits.Location = new System.Drawing.Point(15, 73);
            this.lblDataBits.Name = "lblDataBits";
            this.lblDataBits.Size = new System.Drawing.Size(53, 13);
            this.lblDataBits.TabIndex = 5;
            this.lblDataBits.Text = "Data Bits:";

            // lblStopBits
            this.lblStopBits.AutoSize = true;
            this.lblStopBits.Location = new System.Drawing.Point(74, 73);
            this.lblStopBits.Name = "lblStopBits";
            this.lblStopBits.Size = new System.Drawing.Size(52, 13);
            this.lblStopBits.TabIndex = 7;
            this.lblStopBits.Text = "Stop Bits:";

            // lblParity
            this.lblParity.AutoSize = true;
            this.lblParity.Location = new System.Drawing.Point(132, 73);
            this.lblParity.Name = "lblParity";
            this.lblParity.Size = new System.Drawing.Size(36, 13);
            this.lblParity.TabIndex = 9;
            this.lblParity.Text = "Parity:";

            // lblDelimiter
            this.lblDelimiter.AutoSize = true;
            this.lblDelimiter.Location = new System.Drawing.Point(15, 50);
            this.lblDelimiter.Name = "lblDelimiter";
            this.lblDelimiter.Size = new System.Drawing.Size(50, 13);
            this.lblDelimiter.TabIndex = 1;
            this.lblDelimiter.Text = "Delimiter:";

            // lblCustomDelimiter
            this.lblCustomDelimiter.AutoSize = true;
            this.lblCustomDelimiter.Location = new System.Drawing.Point(15, 100);
            this.lblCustomDelimiter.Name = "lblCustomDelimiter";
            this.lblCustomDelimiter.Size = new System.Drawing.Size(88, 13);
            this.lblCustomDelimiter.TabIndex = 3;
            this.lblCustomDelimiter.Text = "Custom Delimiter:";

            // lblLogPath
            this.lblLogPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblLogPath.AutoSize = true;
            this.lblLogPath.Location = new System.Drawing.Point(15, 310);
            this.lblLogPath.Name = "lblLogPath";
            this.lblLogPath.Size = new System.Drawing.Size(85, 13);
            this.lblLogPath.TabIndex = 4;
            this.lblLogPath.Text = "Auto-Save Path:";

            // txtLog
            this.txtLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtLog.BackColor = System.Drawing.Color.Black;
            this.txtLog.Font = new System.Drawing.Font("Consolas", 9F);
            this.txtLog.ForeColor = System.Drawing.Color.Lime;
            this.txtLog.Location = new System.Drawing.Point(15, 25);
            this.txtLog.Name = "txtLog";
            this.txtLog.ReadOnly = true;
            this.txtLog.Size = new System.Drawing.Size(578, 240);
            this.txtLog.TabIndex = 0;
            this.txtLog.Text = "";
            this.txtLog.WordWrap = false;

            // txtSend
            this.txtSend.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSend.Location = new System.Drawing.Point(15, 25);
            this.txtSend.Name = "txtSend";
            this.txtSend.Size = new System.Drawing.Size(180, 20);
            this.txtSend.TabIndex = 0;
            this.txtSend.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtSend_KeyPress);

            // btnSend
            this.btnSend.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSend.Location = new System.Drawing.Point(205, 23);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new System.Drawing.Size(75, 23);
            this.btnSend.TabIndex = 1;
            this.btnSend.Text = "Send";
            this.btnSend.UseVisualStyleBackColor = true;
            this.btnSend.Click += new System.EventHandler(this.btnSend_Click);

            // chkAppendCR
            this.chkAppendCR.AutoSize = true;
            this.chkAppendCR.Location = new System.Drawing.Point(15, 55);
            this.chkAppendCR.Name = "chkAppendCR";
            this.chkAppendCR.Size = new System.Drawing.Size(81, 17);
            this.chkAppendCR.TabIndex = 2;
            this.chkAppendCR.Text = "Append CR";
            this.chkAppendCR.UseVisualStyleBackColor = true;

            // chkAppendLF
            this.chkAppendLF.AutoSize = true;
            this.chkAppendLF.Checked = true;
            this.chkAppendLF.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAppendLF.Location = new System.Drawing.Point(15, 78);
            this.chkAppendLF.Name = "chkAppendLF";
            this.chkAppendLF.Size = new System.Drawing.Size(78, 17);
            this.chkAppendLF.TabIndex = 3;
            this.chkAppendLF.Text = "Append LF";
            this.chkAppendLF.UseVisualStyleBackColor = true;

            // chkClearOnSend
            this.chkClearOnSend.AutoSize = true;
            this.chkClearOnSend.Location = new System.Drawing.Point(150, 55);
            this.chkClearOnSend.Name = "chkClearOnSend";
            this.chkClearOnSend.Size = new System.Drawing.Size(93, 17);
            this.chkClearOnSend.TabIndex = 4;
            this.chkClearOnSend.Text = "Clear on Send";
            this.chkClearOnSend.UseVisualStyleBackColor = true;

            // chkSendOnEnter
            this.chkSendOnEnter.AutoSize = true;
            this.chkSendOnEnter.Checked = true;
            this.chkSendOnEnter.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkSendOnEnter.Location = new System.Drawing.Point(150, 78);
            this.chkSendOnEnter.Name = "chkSendOnEnter";
            this.chkSendOnEnter.Size = new System.Drawing.Size(94, 17);
            this.chkSendOnEnter.TabIndex = 5;
            this.chkSendOnEnter.Text = "Send on Enter";
            this.chkSendOnEnter.UseVisualStyleBackColor = true;

            // chkAutoSplit
            this.chkAutoSplit.AutoSize = true;
            this.chkAutoSplit.Checked = true;
            this.chkAutoSplit.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAutoSplit.Location = new System.Drawing.Point(15, 25);
            this.chkAutoSplit.Name = "chkAutoSplit";
            this.chkAutoSplit.Size = new System.Drawing.Size(122, 17);
            this.chkAutoSplit.TabIndex = 0;
            this.chkAutoSplit.Text = "Auto-Split Messages";
            this.chkAutoSplit.UseVisualStyleBackColor = true;

            // cmbDelimiter
            this.cmbDelimiter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbDelimiter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDelimiter.FormattingEnabled = true;
            this.cmbDelimiter.Location = new System.Drawing.Point(15, 70);
            this.cmbDelimiter.Name = "cmbDelimiter";
            this.cmbDelimiter.Size = new System.Drawing.Size(265, 21);
            this.cmbDelimiter.TabIndex = 2;
            this.cmbDelimiter.SelectedIndexChanged += new System.EventHandler(this.cmbDelimiter_SelectedIndexChanged);

            // txtCustomDelimiter
            this.txtCustomDelimiter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCustomDelimiter.Enabled = false;
            this.txtCustomDelimiter.Location = new System.Drawing.Point(115, 97);
            this.txtCustomDelimiter.Name = "txtCustomDelimiter";
            this.txtCustomDelimiter.Size = new System.Drawing.Size(165, 20);
            this.txtCustomDelimiter.TabIndex = 4;

            // txtLogPath
            this.txtLogPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtLogPath.Location = new System.Drawing.Point(105, 307);
            this.txtLogPath.Name = "txtLogPath";
            this.txtLogPath.ReadOnly = true;
            this.txtLogPath.Size = new System.Drawing.Size(405, 20);
            this.txtLogPath.TabIndex = 5;

            // btnBrowse
            this.btnBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBrowse.Location = new System.Drawing.Point(520, 305);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(73, 23);
            this.btnBrowse.TabIndex = 6;
            this.btnBrowse.Text = "Browse...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);

            // btnClearLog
            this.btnClearLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnClearLog.Location = new System.Drawing.Point(15, 275);
            this.btnClearLog.Name = "btnClearLog";
            this.btnClearLog.Size = new System.Drawing.Size(90, 25);
            this.btnClearLog.TabIndex = 1;
            this.btnClearLog.Text = "Clear Log";
            this.btnClearLog.UseVisualStyleBackColor = true;
            this.btnClearLog.Click += new System.EventHandler(this.btnClearLog_Click);

            // btnSaveLog
            this.btnSaveLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSaveLog.Location = new System.Drawing.Point(115, 275);
            this.btnSaveLog.Name = "btnSaveLog";
            this.btnSaveLog.Size = new System.Drawing.Size(90, 25);
            this.btnSaveLog.TabIndex = 2;
            this.btnSaveLog.Text = "Save Log";
            this.btnSaveLog.UseVisualStyleBackColor = true;
            this.btnSaveLog.Click += new System.EventHandler(this.btnSaveLog_Click);

            // chkAutoSave
            this.chkAutoSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkAutoSave.AutoSize = true;
            this.chkAutoSave.Location = new System.Drawing.Point(220, 280);
            this.chkAutoSave.Name = "chkAutoSave";
            this.chkAutoSave.Size = new System.Drawing.Size(76, 17);
            this.chkAutoSave.TabIndex = 3;
            this.chkAutoSave.Text = "Auto-Save";
            this.chkAutoSave.UseVisualStyleBackColor = true;
            this.chkAutoSave.CheckedChanged += new System.EventHandler(this.chkAutoSave_CheckedChanged);

            // btnRefresh
            this.btnRefresh.Location = new System.Drawing.Point(238, 10);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(58, 19);
            this.btnRefresh.TabIndex = 2;
            this.btnRefresh.Text = "Refresh";
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);

            // Form1
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1004, 650);
            this.Controls.Add(this.grpAI);
            this.Controls.Add(this.grpLog);
            this.Controls.Add(this.grpSend);
            this.Controls.Add(this.grpReceive);
            this.Controls.Add(this.grpConnection);
            this.MinimumSize = new System.Drawing.Size(1020, 600);
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Serial Monitor - VELRADOR Telematics";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.grpConnection.ResumeLayout(false);
            this.grpConnection.PerformLayout();
            this.grpReceive.ResumeLayout(false);
            this.grpReceive.PerformLayout();
            this.grpSend.ResumeLayout(false);
            this.grpSend.PerformLayout();
            this.grpLog.ResumeLayout(false);
            this.grpLog.PerformLayout();
            this.grpAI.ResumeLayout(false);
            this.grpAI.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
