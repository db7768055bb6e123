using Weltalor.Properties;

namespace Weltalor
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.tsmiFile = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiNew = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiSave = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiCommands = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiAutoSolve = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiPointSwap = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tsbSelect = NewToolButton("tsbSelect", Resources.Select, "Избор");
            this.tsbHand = NewToolButton("tsbHand", null, "Ръка: местене, мащаб и завъртане на чертежа");
            this.tsbMove = NewToolButton("tsbMove", null, "Преместване на избраните");
            this.tsbRotate = NewToolButton("tsbRotate", null, "Завъртане на избраните");
            this.tsbScale = NewToolButton("tsbScale", null, "Мащабиране на избраните");
            this.tsbPoint = NewToolButton("tsbPoint", Resources.Point, "Точка");
            this.tsbPoint1L = NewToolButton("tsbPoint1L", Resources.Point1L, "Точка върху линия");
            this.tsbPoint2L = NewToolButton("tsbPoint2L", Resources.Point2L, "Пресечна точка на две линии");
            this.tsbPointMiddle = NewToolButton("tsbPointMiddle", Resources.PointMiddle, "Среда на отсечка");
            this.tsbInfPoint = NewToolButton("tsbInfPoint", Resources.InfPoint, "Безкрайна точка");
            this.tsbInfPoint1L = NewToolButton("tsbInfPoint1L", Resources.InfPoint1L, "Безкрайна точка върху права");
            this.tsbLine = NewToolButton("tsbLine", Resources.Line, "Права");
            this.tsbLine1P = NewToolButton("tsbLine1P", Resources.Line1P, "Права през точка");
            this.tsbLine2P = NewToolButton("tsbLine2P", Resources.Line2P, "Права през две точки");
            this.tsbLineParallel = NewToolButton("tsbLineParallel", Resources.LineParallel, "Успоредна права");
            this.tsbLinePerpendicular = NewToolButton("tsbLinePerpendicular", Resources.LinePerpendicular, "Перпендикулярна права");
            this.tsbLineAngleBisector = NewToolButton("tsbLineAngleBisector", Resources.LineAngleBisector, "Ъглополовяща: връх, после две точки");
            this.tsbLineSegment = NewToolButton("tsbLineSegment", Resources.LineSegment, "Права в отсечка");
            this.tsbLineRay = NewToolButton("tsbLineRay", Resources.LineRay, "Права в лъч: права, после точка от нея");
            this.tsbCircle = NewToolButton("tsbCircle", Resources.Circle, "Окръжност");
            this.tsbCircleCenterPoint = NewToolButton("tsbCircleCenterPoint", Resources.CircleCenterPoint, "Окръжност с център и точка");
            this.tsbCircleRadius = NewToolButton("tsbCircleRadius", Resources.CircleRadius, "Окръжност с център и радиус по две точки");
            this.tsbEllipse3P = NewToolButton("tsbEllipse3P", Resources.Ellipse3P, "Елипса с център и две точки");
            this.tsbTangent = NewToolButton("tsbTangent", Resources.Tangent, "Допирателна от точка");
            this.tsbDelete = NewToolButton("tsbDelete", Resources.Delete, "Изтриване на избраните");
            this.styleSelector = new Weltalor.CustomControls.StyleSelector();
            this.tschStyle = new System.Windows.Forms.ToolStripControlHost(this.styleSelector);
            this.backColorPicker = new Weltalor.CustomControls.ColorPicker.DropDownColorPicker();
            this.tschBackColor = new System.Windows.Forms.ToolStripControlHost(this.backColorPicker);
            this.drArea = new Weltalor.DrawingArea();
            this.panelRight = new System.Windows.Forms.Panel();
            this.treeView1 = new Weltalor.CustomControls.MultiSelectTreeView();
            this.propertyGridX = new Weltalor.CustomControls.PropertyGridX.PropertyGridX();
            this.panelReplay = new System.Windows.Forms.Panel();
            this.chkMakeStep = new System.Windows.Forms.CheckBox();
            this.btnPlayStop = new System.Windows.Forms.Button();
            this.imageListPlay = new System.Windows.Forms.ImageList(this.components);
            this.btnBack = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.btnEditFrames = new System.Windows.Forms.Button();
            this.menuStrip1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.panelRight.SuspendLayout();
            this.panelReplay.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.tsmiFile, this.tsmiCommands });
            this.menuStrip1.Name = "menuStrip1";
            this.tsmiFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.tsmiNew, this.tsmiOpen, this.tsmiSave });
            this.tsmiFile.Text = "Файл";
            this.tsmiNew.Text = "Нов";
            this.tsmiNew.Click += new System.EventHandler(this.tsmiNew_Click);
            this.tsmiOpen.Text = "Отвори...";
            this.tsmiOpen.Click += new System.EventHandler(this.tsmiOpen_Click);
            this.tsmiSave.Text = "Запиши...";
            this.tsmiSave.Click += new System.EventHandler(this.tsmiSave_Click);
            this.tsmiCommands.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.tsmiAutoSolve, this.tsmiPointSwap });
            this.tsmiCommands.Text = "Команди";
            this.tsmiAutoSolve.Text = "Автоматично решаване...";
            this.tsmiAutoSolve.Click += new System.EventHandler(this.tsmiAutoSolve_Click);
            this.tsmiPointSwap.Text = "Размяна на точки...";
            this.tsmiPointSwap.Click += new System.EventHandler(this.tsmiPointSwap_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.tsbSelect, this.tsbHand, this.tsbMove, this.tsbRotate, this.tsbScale,
                this.tsbPoint, this.tsbPoint1L, this.tsbPoint2L, this.tsbPointMiddle, this.tsbInfPoint, this.tsbInfPoint1L,
                this.tsbLine, this.tsbLine1P, this.tsbLine2P, this.tsbLineParallel, this.tsbLinePerpendicular,
                this.tsbLineAngleBisector, this.tsbLineSegment, this.tsbLineRay,
                this.tsbCircle, this.tsbCircleCenterPoint, this.tsbCircleRadius, this.tsbEllipse3P, this.tsbTangent,
                this.tsbDelete, this.tschStyle, this.tschBackColor });
            this.toolStrip1.Name = "toolStrip1";
            this.tsbHand.Text = "Ръка";
            this.tsbMove.Text = "Премести";
            this.tsbRotate.Text = "Завърти";
            this.tsbScale.Text = "Мащаб";
            this.styleSelector.Name = "styleSelector";
            this.backColorPicker.Name = "backColorPicker";
            this.tschStyle.ToolTipText = "Молив за новите линии";
            this.tschBackColor.ToolTipText = "Цвят на фона";
            this.backColorPicker.SelectedColorChanged += new System.EventHandler(this.backColorPicker_SelectedColorChanged);
            // 
            // drArea
            // 
            this.drArea.Dock = System.Windows.Forms.DockStyle.Fill;
            this.drArea.Name = "drArea";
            this.drArea.MouseDown += new System.Windows.Forms.MouseEventHandler(this.drArea_MouseDown);
            this.drArea.MouseMove += new System.Windows.Forms.MouseEventHandler(this.drArea_MouseMove);
            this.drArea.MouseUp += new System.Windows.Forms.MouseEventHandler(this.drArea_MouseUp);
            this.drArea.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.drArea_MouseWheel);
            this.drArea.Resize += new System.EventHandler(this.drArea_Resize);
            // 
            // panelRight
            // 
            this.panelRight.Controls.Add(this.treeView1);
            this.panelRight.Controls.Add(this.panelReplay);
            this.panelRight.Controls.Add(this.propertyGridX);
            this.panelRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelRight.Name = "panelRight";
            this.panelRight.Width = 300;
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.HideSelection = false;
            this.treeView1.Name = "treeView1";
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            this.propertyGridX.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.propertyGridX.Height = 280;
            this.propertyGridX.Name = "propertyGridX";
            this.propertyGridX.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.propertyGridX_PropertyChanged);
            // 
            // panelReplay
            // 
            this.panelReplay.Controls.Add(this.chkMakeStep);
            this.panelReplay.Controls.Add(this.btnPlayStop);
            this.panelReplay.Controls.Add(this.btnBack);
            this.panelReplay.Controls.Add(this.btnNext);
            this.panelReplay.Controls.Add(this.btnEditFrames);
            this.panelReplay.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelReplay.Height = 62;
            this.panelReplay.Name = "panelReplay";
            this.chkMakeStep.AutoCheck = false;
            this.chkMakeStep.Location = new System.Drawing.Point(6, 6);
            this.chkMakeStep.Name = "chkMakeStep";
            this.chkMakeStep.Size = new System.Drawing.Size(60, 24);
            this.chkMakeStep.Text = "Етап";
            this.chkMakeStep.Click += new System.EventHandler(this.chkMakeStep_Click);
            this.imageListPlay.Images.Add(Resources.Transparent);
            this.imageListPlay.Images.Add(Resources.Transparent);
            this.btnPlayStop.Enabled = false;
            this.btnPlayStop.ImageIndex = 0;
            this.btnPlayStop.ImageList = this.imageListPlay;
            this.btnPlayStop.Location = new System.Drawing.Point(70, 6);
            this.btnPlayStop.Name = "btnPlayStop";
            this.btnPlayStop.Size = new System.Drawing.Size(100, 24);
            this.btnPlayStop.Text = "Пусни/Спри";
            this.btnBack.Enabled = false;
            this.btnBack.Location = new System.Drawing.Point(174, 6);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(56, 24);
            this.btnBack.Text = "Назад";
            this.btnNext.Enabled = false;
            this.btnNext.Location = new System.Drawing.Point(234, 6);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(60, 24);
            this.btnNext.Text = "Напред";
            this.btnEditFrames.Location = new System.Drawing.Point(6, 34);
            this.btnEditFrames.Name = "btnEditFrames";
            this.btnEditFrames.Size = new System.Drawing.Size(180, 24);
            this.btnEditFrames.Text = "Редактиране на етапите";
            // 
            // Form1
            // 
            this.ClientSize = new System.Drawing.Size(1100, 720);
            this.Controls.Add(this.drArea);
            this.Controls.Add(this.panelRight);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Form1";
            this.Text = "Weltalor";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.panelRight.ResumeLayout(false);
            this.panelReplay.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ToolStripButton NewToolButton(string name, System.Drawing.Image image, string toolTip)
        {
            var button = new System.Windows.Forms.ToolStripButton
            {
                Name = name,
                Image = image,
                DisplayStyle = image == null ? System.Windows.Forms.ToolStripItemDisplayStyle.Text : System.Windows.Forms.ToolStripItemDisplayStyle.Image,
                ToolTipText = toolTip
            };
            button.Click += new System.EventHandler(this.toolButton_Click);
            return button;
        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem tsmiFile;
        private System.Windows.Forms.ToolStripMenuItem tsmiNew;
        private System.Windows.Forms.ToolStripMenuItem tsmiOpen;
        private System.Windows.Forms.ToolStripMenuItem tsmiSave;
        private System.Windows.Forms.ToolStripMenuItem tsmiCommands;
        private System.Windows.Forms.ToolStripMenuItem tsmiAutoSolve;
        private System.Windows.Forms.ToolStripMenuItem tsmiPointSwap;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton tsbSelect;
        private System.Windows.Forms.ToolStripButton tsbHand;
        private System.Windows.Forms.ToolStripButton tsbMove;
        private System.Windows.Forms.ToolStripButton tsbRotate;
        private System.Windows.Forms.ToolStripButton tsbScale;
        private System.Windows.Forms.ToolStripButton tsbPoint;
        private System.Windows.Forms.ToolStripButton tsbPoint1L;
        private System.Windows.Forms.ToolStripButton tsbPoint2L;
        private System.Windows.Forms.ToolStripButton tsbPointMiddle;
        private System.Windows.Forms.ToolStripButton tsbInfPoint;
        private System.Windows.Forms.ToolStripButton tsbInfPoint1L;
        private System.Windows.Forms.ToolStripButton tsbLine;
        private System.Windows.Forms.ToolStripButton tsbLine1P;
        private System.Windows.Forms.ToolStripButton tsbLine2P;
        private System.Windows.Forms.ToolStripButton tsbLineParallel;
        private System.Windows.Forms.ToolStripButton tsbLinePerpendicular;
        private System.Windows.Forms.ToolStripButton tsbLineAngleBisector;
        private System.Windows.Forms.ToolStripButton tsbLineSegment;
        private System.Windows.Forms.ToolStripButton tsbLineRay;
        private System.Windows.Forms.ToolStripButton tsbCircle;
        private System.Windows.Forms.ToolStripButton tsbCircleCenterPoint;
        private System.Windows.Forms.ToolStripButton tsbCircleRadius;
        private System.Windows.Forms.ToolStripButton tsbEllipse3P;
        private System.Windows.Forms.ToolStripButton tsbTangent;
        private System.Windows.Forms.ToolStripButton tsbDelete;
        private Weltalor.CustomControls.StyleSelector styleSelector;
        private System.Windows.Forms.ToolStripControlHost tschStyle;
        private Weltalor.CustomControls.ColorPicker.DropDownColorPicker backColorPicker;
        private System.Windows.Forms.ToolStripControlHost tschBackColor;
        private Weltalor.DrawingArea drArea;
        private System.Windows.Forms.Panel panelRight;
        private Weltalor.CustomControls.MultiSelectTreeView treeView1;
        private Weltalor.CustomControls.PropertyGridX.PropertyGridX propertyGridX;
        private System.Windows.Forms.Panel panelReplay;
        private System.Windows.Forms.CheckBox chkMakeStep;
        private System.Windows.Forms.Button btnPlayStop;
        private System.Windows.Forms.ImageList imageListPlay;
        private System.Windows.Forms.Button btnBack;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.Button btnEditFrames;
    }
}
