/*
 * Holds one JSON request/response message and the handlers that act on it. A handler that needs an
 * argument reads it from Data["params"][0]. It then either stores a JArray in Alg_Result["Data"]
 * or, in LoadCxt, passes text straight to AllegroTcp.SendToAlg. LoadCxt fetches an embedded
 * resource by name, decrypts it line by line through User32API.Get3DESData and joins the plaintext
 * with spaces. getCadenceInstallPath gathers matching install locations from the Uninstall
 * registry keys of six hives, and GetHzCode turns every string in the menus table into ASCII text
 * with octal escapes for non-ASCII bytes. Data must be filled before LoadCxt or GetHzCode runs;
 * getCadenceInstallPath does not read it.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace AlgIPC
{
    /// <summary>
    /// Command, Data, Result and Alg_Result are public fields marked [JsonProperty], so Json.NET
    /// maps them to JSON properties of exactly these names in both directions. Apart from menus,
    /// which is only read, these fields are the whole state of an instance.
    /// </summary>
    public class AllegroFun
    {
        //使用Json通信
        [JsonProperty]
        public string Command = string.Empty;//指令
        /// <summary>
        /// Arguments arrive as an array under Data["params"], and LoadCxt and GetHzCode read
        /// element 0 only. If "params" is absent, Data["params"] yields null and the indexing that
        /// follows throws. A "params" array with no elements also throws.
        /// </summary>
        [JsonProperty]
        public JObject Data = new JObject();//指令参数
        /// <summary>
        /// Starts at 0 and is not assigned anywhere in this class, so a serialized reply carries 0
        /// unless other code sets it.
        /// </summary>
        [JsonProperty]
        public int Result = 0; //通信结果
        /// <summary>
        /// Output goes under the single key "Data". getCadenceInstallPath and GetHzCode each
        /// overwrite that key, so running both on one instance keeps only the later result.
        /// </summary>
        [JsonProperty]
        public JObject Alg_Result = new JObject();//结果参数

        /// <summary>
        /// 加载配置文件
        /// </summary>
        public void LoadCxt()
        {
            // Looks up a static property of Properties.Resources whose name is the first
            // parameter, and reads it with a null target as static properties require. The value
            // must be a byte array or the cast throws. An unknown name makes GetProperty return
            // null, so the GetValue call then throws NullReferenceException.
            byte[] resource = (byte[])(typeof(Properties.Resources).GetProperty(Data["params"][0].Value<string>()).GetValue(null));
            // 逐行解密，并用空格合并成一个字符串
            string[] lines = Encoding.Default.GetString(resource).Split('\n');
            // The text is decoded with Encoding.Default and split only on '\n', so CRLF content
            // leaves a trailing '\r' on each line. Convert.FromBase64String treats that '\r' as
            // white space and ignores it.
            List<string> decrypted = new List<string>();
            // Each non-empty line is a separate Base64 block and is decrypted on its own. Order is
            // preserved, so the plaintext of an earlier line always comes before that of a later
            // one in the joined string.
            foreach (var line in lines)
            {
                // Skips empty entries, such as the one Split yields after a final newline.
                if (line.Length == 0)
                    continue;
                string dst = "";
                // Get3DESData returns 0 whenever it completes. A line that is not valid Base64, or
                // that decodes to a length that is not a multiple of 8, throws out of LoadCxt, so
                // nothing is sent at all.
                if (User32API.Get3DESData(ref dst, line) == 0)
                {
                    decrypted.Add(dst);
                }
            }
            // Example: two lines that decrypt to "a b" and "c" are sent as "a b c". If the
            // resource holds no non-empty lines, an empty string is sent.
            AllegroTcp.SendToAlg(string.Join(" ", decrypted));
        }

    
        /// <summary>
        /// 查找Allegro安装目录
        /// </summary>
        public void getCadenceInstallPath()
        {
            // Matches are collected as plain strings. When nothing matches, the array stays empty
            // rather than null, and it is still stored in the result.
            var pathArr = new JArray();
            // Six hives are scanned at the same relative path. Overlapping hives, such as Users
            // and CurrentUser, can expose the same entry more than once.
            var roots = new List<RegistryKey>();
            roots.Add(Registry.ClassesRoot);
            roots.Add(Registry.CurrentConfig);
            roots.Add(Registry.CurrentUser);
            roots.Add(Registry.LocalMachine);
            roots.Add(Registry.PerformanceData);
            roots.Add(Registry.Users);
            // Relative path of the per-program uninstall entries; each subkey below it describes
            // one installed program through named values.
            string subkeyName = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";
            // Hives are processed in list order, so paths in the result appear grouped by hive in
            // that order.
            foreach (var root in roots)//所有根注册表下 遍历所有卸载信息
            {
                // OpenSubKey returns null when the path is absent in a hive, and opens the key
                // read-only otherwise. A using statement accepts a null resource and just skips
                // disposal, so the null check inside is what keeps the following calls from
                // throwing.
                using (RegistryKey uninstall = root.OpenSubKey(subkeyName))
                if (uninstall != null)
                {
                    string[] keyNames = uninstall.GetSubKeyNames();
                    if (keyNames != null)
                    {
                        // Each entry is judged on its own; an entry without the expected values
                        // just contributes nothing.
                        foreach (string keyName in keyNames)
                        {
                            // An entry deleted between listing and opening makes OpenSubKey return
                            // null, and that entry is skipped.
                            using (RegistryKey entry = uninstall.OpenSubKey(keyName))
                            if (entry != null)
                            {
                                // Missing values default to "", so an entry lacking DisplayName or
                                // InstallLocation fails the test below instead of throwing. A
                                // non-string value is compared through its ToString text.
                                string displayName = entry.GetValue("DisplayName", "").ToString();
                                string installLocation = entry.GetValue("InstallLocation", "").ToString();
                                // Both tests are ordinal and case-sensitive. DisplayName "Cadence
                                // X" with InstallLocation "D:\EDA\SPB_Root" is kept, while a name
                                // starting "cadence" or a location containing only "spb_" is not.
                                // Only the location is stored, never the name.
                                if (displayName.Contains("Cadence") && installLocation.Contains("SPB_"))
                                {
                                    // Paths are added exactly as read, without trimming or
                                    // de-duplication, so a location visible under two hives
                                    // appears twice.
                                    pathArr.Add(installLocation);
                                }
                            }
                        }
                    }
                }
            }
            // Replaces whatever was under Alg_Result["Data"] before.
            Alg_Result["Data"] = pathArr;
        }

        /// <summary>
        /// 获取汉字编码
        /// </summary>
        public void GetHzCode()
        {
            // Only the exact lower-case string "gbk" selects this branch; "GBK" or any other
            // value, e.g. "utf8", falls through to the UTF-8 branch. This branch encodes with
            // Encoding.Default, so the bytes it produces depend on the runtime and the system code
            // page, not on the parameter alone.
            if (Data["params"][0].Value<string>() == "gbk")
            {
                // The output has one string per menus entry in table order, duplicates included;
                // "DXF" appears twice and yields two identical strings. A consumer can therefore
                // map each result back to its table position by index.
                var arr = new JArray();
                // menus is a flat table written two entries per line, an English label followed by
                // its Chinese label. Its own section comments group it into main, report, router,
                // symbol-editor and footprint right-click menus.
                foreach (var cmd in menus)
                {
                    // The string grows by one character per ASCII byte and by four characters per
                    // escaped byte.
                    string escaped = "";
                    // Labels made only of ASCII characters, such as "3D Canvas", pass through
                    // unchanged.
                    byte[] gbk = Encoding.Default.GetBytes(cmd);
                    foreach (byte cmdbyte in gbk)
                    {
                        if (cmdbyte <= 127)////GBK编码与ASCII编码冲突,只有小于127的才是ASCII编码
                        {
                            // Bytes 0 to 127 map one-to-one onto the char with the same code, so
                            // they can be appended directly as text.
                            escaped = escaped + Convert.ToChar(cmdbyte);
                        }
                        else
                        {
                            // Every byte above 127 lies in 128 to 255, which is 200 to 377 in
                            // octal. Each escape is therefore a backslash plus exactly three
                            // digits and can be parsed at fixed width. Example: byte 0xD6 (214)
                            // becomes "\326".
                            escaped = escaped + "\\" + Convert.ToString(cmdbyte, 8);//八进制
                        }
                    }
                    arr.Add(escaped);
                }
                // Replaces any earlier Alg_Result["Data"], including one written by
                // getCadenceInstallPath.
                Alg_Result["Data"] = arr;
            }
            else
            {
                // Same escaping as the branch above, except that the bytes come from UTF-8, which
                // does not vary with the system settings.
                var arr = new JArray();
                foreach (var cmd in menus)
                {
                    string escaped = "";
                    // Example: "画" is U+753B and encodes as E7 94 BB, so it is emitted as
                    // "\347\224\273". Any three-byte UTF-8 character yields twelve output
                    // characters.
                    byte[] utf8 = Encoding.UTF8.GetBytes(cmd);
                    foreach (byte cmdbyte in utf8)
                    {
                        // ASCII bytes never occur inside a multi-byte UTF-8 sequence, so this
                        // split at 127 separates whole ASCII characters from escaped ones.
                        if (cmdbyte <= 127)
                        {
                            escaped = escaped + Convert.ToChar(cmdbyte);
                        }
                        else
                        {
                            // UTF-8 lead and continuation bytes are all at least 0x80, so every
                            // escape here is also three octal digits.
                            escaped = escaped + "\\" + Convert.ToString(cmdbyte, 8);
                        }
                    }
                    arr.Add(escaped);
                }
                // To recover the text, turn each escape back into its byte and decode the
                // resulting bytes as UTF-8.
                Alg_Result["Data"] = arr;
            }

        }

        /// <summary>
        /// 布线器菜单名
        /// </summary>
        string[] menus = {   
               //主菜单
            "3D Canvas","3D画布",
            "3D View", "三维浏览",
            "3pt Arc", "三点弧",
            "About", "关于",
            "Active Times", "有效时间",
            "Add Component", "添加元件",
            "Add Connect", "添加走线",
            "Add Fillet", "增加泪滴",
            "Add Parallel Line", "增加平行线",
            "Add Perpendicular Line", "增加垂直线",
            "Add Tapered Trace", "增加锥形轨迹",
            "Add", "添加",
            "Aliases/Function Keys", "快捷键",
            "All Bundled Rats", "所有捆绑鼠线",
            "All Bundles", "所有线束",
            "All Levels Off", "所有等级关",
            "All Levels On", "所有等级开",
            "All Random Logic", "所有随机逻辑",
            "All Unbundled Rats", "所有未捆绑鼠线",
            "All", "所有",
            "Analyze", "分析",
            "Anchor 3D View", "锚3D画布",
            "Annotations", "注释",
            "Application Mode", "应用模式",
            "Arc w/Radius", "带半径的弧",
            "Areas", "区域",
            "Artwork", "光绘",
            "Assign Color", "分配颜色",
            "Assign Differential Pair", "分配差分对",
            "Assign RefDes", "分配参考位号",
            "Auto Bundle", "自动线束",
            "Auto Define B/B Via", "自动默认盲埋孔",
            "Auto Rename Refdes", "自动重命名参考位号",
            "Auto-interactive Convert Corner", "自动交互转换区",
            "Auto-interactive Delay Tune", "自动交换延迟调谐",
            "Auto-interactive Phase Tune", "自动交换相位调谐",
            "Automatic Place RefDes", "自动摆放参考位号",
            "Automatic", "自动",
            "Autoplace", "自动放置",
            "Autoswap", "自动交换",
            "B/B Via Definitions", "盲埋孔定义",
            "Backdrill Setup and Analysis", "背钻设置与分析",
            "Bend", "弯曲",
            "Blank Bundles", "清空的捆绑鼠线",
            "Blank Rats", "清空鼠线",
            "Blank Router Plan", "清空布线器设计图",
            "Blank", "清空",
            "Board Outline", "板子轮廓",
            "Bottom Grids", "底层栅格",
            "Boundary", "边界",
            "Bundle Plan of Selection", "选择的线束规划",
            "Bundle Properties", "线束特性",
            "Bundle", "线束",
            "CAD Translators", "CAD转换",
            "Capture Canvas Image", "捕获画布图像",
            "Chamfer", "斜面",
            "Change Drawing Origin", "更改设计图原点",
            "Change Editor", "改变编辑器",
            "Change Parts", "更改Part",
            "Change Shape Type", "改变形状类型",
            "Change", "更改",
            "Check Tool", "检查工具",
            "Check Tools", "检查工具",
            "Check", "检查",
            "Circle", "画形",
            "Circular", "圆",
            "Clean Directory", "清理文件夹",
            "Color View Restore Last", "颜色视图还原最后一个",
            "Color View Save", "颜色视图保存",
            "Color/Visibility", "颜色和可见性",
            "Command", "指令",
            "Commit Plan", "提交规划",
            "Community", "社区",
            "Components", "元件",
            "Compose Shape", "构造形状",
            "Connect", "连接",
            "Constraint Manager", "约束管理器",
            "Constraint", "约束",
            "Constraints", "约束",
            "Conversion Tool", "转换工具",
            "Convert Fanout", "转换扇出",
            "Convert", "变更",
            "Copy Fanout", "复制扇出",
            "Copy Flow", "复制流程",
            "Copy", "复制",
            "Create Assembly Drawing", "创建装备图",
            "Create Bill of Materials", "创建物料清单",
            "Create Bundle", "创建线束",
            "Create Bounding Shape", "创建边界形状",
            "Create Coupons", "创建测试样条",
            "Create Detail", "创建详图",
            "Create Fanout", "创建扇出",
            "Create FIXTURE", "创建固定设备",
            "Create Module", "创建模块",
            "Create NC drill data", "创建数控数据",
            "Create", "创建",
            "Creo View", "Creo浏览",
            "Cross Section Chart", "横截面图表",
            "Cross-section", "横截面",
            "Custom Smooth", "自定义平滑",
            "Customize Toolbar", "自定义工具栏",
            "Cut Marks", "剪切标识",
            "Database Check", "数据库检查",
            "Database Diary", "数据库日记",
            "Datatip Customization", "数据提示自定义",
            "Decompose Shape", "分解形状",
            "Define B/B Via", "定义盲埋孔",
            "Define Lists", "定义列表",
            "Define", "定义",
            "Dehighlight", "取消高亮",
            "Delay Tune", "延迟调谐",
            "Delete Bundle", "删除线束",
            "Delete by Line", "通过线删除",
            "Delete by Rectangle", "通过矩形删除",
            "Delete Fillet", "删除泪滴",
            "Delete Flow Vertex", "删除流程顶点",
            "Delete Flow Via", "删除流程过孔",
            "Delete Islands", "删除岛",
            "Delete Plan", "删除规划",
            "Delete Tapered Trace", "删除锥形轨迹",
            "Delete Vertex", "删除顶点",
            "Delete", "删除",
            "Density check", "密度检查",
            "Derive Connectivity", "衍生连接",
            "Design Check", "设计检查",
            "Design Compare", "设计比较",
            "Design Parameters", "设计参数",
            "Design Tools", "设计工具",
            "Design Workflow", "设计工作流",
            "Design", "设计内的",
            "DesignTrue DFM Wizard", "设计DFM向导",
            "Design Sync", "设计同步",
            "DeTune", "失调",
            "Devices", "驱动",
            "DFA Constraint Spreadsheet", "DFA约束电子表格",
            "DFx Check (legacy)", "可制造性检查",
            "Dimension Environment", "尺寸环境",
            "Display", "显示",
            "Documentation", "文档",
            "Down Hierarchy", "降低等级",
            "Downrev design", "降版本",
            "Drafting", "草拟",
            "Drill Customization", "钻孔自定义",
            "Drill Legend", "钻孔说明",
            "DRC Browser", "DRC浏览",
            "DXF", "DXF文件",
            "DXF", "DXF文件",
            "Edit Boundary", "编辑边界",
            "Edit Bundle", "编辑线束",
            "Edit Flow Vertex", "编辑流程顶点",
            "Edit", "编辑",
            "Education Services", "教育服务",
            "Electrical", "电气",
            "Element", "元素",
            "Elongation By Pick", "选择延伸",
            "Embedded Layer Setup", "嵌入层设置",
            "EMI Rule Checker", "EMI规则检查",
            "Enable Add Connect Scribble", "启用增加走线涂鸦",
            "Enable Auto-interactive Breakout", "启用自动交互跳出",
            "Enable Crossprobing", "启用交叉探测",
            "Enable Datatips", "启用数据提示",
            "Enable Edit Vertex 45 snapping", "启用顶点45度推挤编辑",
            "Enable On-Line DRC", "启用实时DRC",
            "Env Variables", "Env变量",
            "Etch Edit", "蚀刻编辑",
            "Exit", "退出",
            "Export", "导出",
            "Fabmaster out", "文件名称",
            "Factory Tools", "加工工具",
            "Fanout By Pick", "通过选择扇出",
            "File Manager", "打开文件夹",
            "File Viewer", "文件查看器",
            "File", "文件",
            "Fillet", "倒圆角",
            "Find", "查找",
            "Fix/unfix testpoints", "固定和非固定测试点",
            "Flip Design", "倒装设计",
            "Flow Planning", "流程规划",
            "FlowPlan", "流程设计图",
            "Frectangle", "填充型矩形",
            "Functions", "功能",
            "General Edit", "一般编辑",
            "Global Dynamic Params", "全局动态参数",
            "Gloss Keepout", "注释范围外",
            "Gloss", "平滑",
            "Grids", "栅格",
            "Group Edit", "组编辑",
            "Groups", "组",
            "Help on Unsupported Utilities", "不支持工具帮助",
            "Help On Unsupported Utilities", "不支持工具帮助",
            "Help", "帮助",
            "Highlight", "高亮",
            "Highlighted", "高亮内的",
            "Identify DC Nets", "识别DC网络",
            "IDF", "IDF文件",
            "IDX", "IDX文件",
            "IFF", "IFF文件",
            "Import", "导入",
            "In View Only", "只在显示内",
            "Initialize", "初始化",
            "Insert Flow Via", "插入流程过孔",
            "Insight", "可视化",
            "Interactive", "交互式",
            "Interface Visibility", "界面可见性",
            "IPC 2581", "IPC2581文件",
            "IPC 356", "IPC356文件",
            "IPC2581", "IPC2581文件",
            "IPC2581 Specs", "IPC2581规范",
            "IPC2581 Spec Definitions", "IPC2581规范定义",
            "IPF", "IPF文件",
            "Keepout", "范围外",
            "Keyboard Commands", "键盘指令",
            "Layer Priority", "层优先级",
            "Lead Editor", "责任编辑",
            "Libraries", "库",
            "Licenses Used", "证书权限",
            "Line", "线",
            "LineFont", "线字体",
            "List", "列表内的",
            "Load Module", "导入模块",
            "Logic", "逻辑",
            "Logic/Netlist", "逻辑和网表",
            "Manual Void/Cavity", "手动空洞和空腔",
            "Manual", "手动",
            "Manually", "手动",
            "Manualplace", "手动摆放",
            "Manufacture", "制造",
            "Manage Settings", "管理设置",
            "Mark", "标志",
            "Materials", "材料",
            "Matrix", "矩阵",
            "Measure", "测量",
            "Mentor", "Mentor文件",
            "Merge Shapes", "合并形状",
            "Message Detail", "消息详情",
            "Mirror", "镜像",
            "Miter By Pick", "通过选择斜接",
            "Model Assigment", "模型分配",
            "Model Assignment", "模型分配",
            "Model Browser", "模型浏览器",
            "Model Dump/Refresh", "模型转储和刷新",
            "Modes", "模型",
            "Modify Design Padstack", "修改设计中的焊盘",
            "Modify Library Padstack", "修改库里的焊盘",
            "Move Flow Via", "移动流程过孔",
            "Move Flow", "移动流程",
            "Move", "移动",
            "NC Drill", "数控",
            "NC Parameters", "数控参数",
            "NC Route", "数控路径",
            "NC", "数控",
            "Net Logic", "网络逻辑",
            "Net Properties", "网络属性",
            "Net Schedule", "网格计划",
            "Net", "走线鼠线",
            "Netlist w/Properties", "网表特性",
            "Nets", "走线捆绑鼠线",
            "New", "新建",
            "None", "无",
            "ODB++ inside", "ODB++嵌入",
            "Of Selection", "选择的",
            "Of Selection", "选择的捆绑鼠线",
            "Of Selection", "选择的鼠线",
            "Offset Copy", "偏移复制",
            "Offset Move", "偏移移动",
            "Online Support", "在线支持",
            "Open", "打开",
            "Open Project", "打开项目",
            "OpenGL Status", "OpenGl信息",
            "Optimize Rat Ts", "优化鼠线",
            "Options", "操作",
            "OrCAD Layout", "Orcad布线",
            "OrbitIO", "轨道IO",
            "Outlines", "轮廓",
            "OutPut Tool", "输出工具",
            "Package Height", "封装高亮",
            "Package Keepin", "封装范围内",
            "Package Keepout", "封装范围外",
            "Pad", "焊盘",
            "PADS Library", "PADS库",
            "PADS", "PADS文件",
            "Padstack", "焊盘层叠",
            "Parameters", "参数内的",
            "Parasitic", "寄生参数计算",
            "Part Logic", "Part逻辑",
            "Paste", "粘贴",
            "PCAD", "PCAD文件",
            "PCB Forum", "PCB论坛",
            "PCB Router", "PCB布线器",
            "PDF", "PDF文件",
            "Phase Tune", "相位调谐",
            "Photoplot Outline", "绘制轮廓",
            "Physical Net Overrides", "物理线重写",
            "Physical", "物理",
            "Pin delay", "引脚延迟",
            "Pins", "引脚",
            "Place", "放置",
            "Placement Edit", "布局编辑",
            "Placement", "布局",
            "Plan Status", "规划状态",
            "Plan", "走线规划",
            "Plane Outline", "平面轮廓",
            "Plot Preview", "打印预览",
            "Plot Setup", "打印设置",
            "Plot", "打印",
            "Polygon", "多边形",
            "Preferences", "偏好设置",
            "Probe Keepout", "探针范围外",
            "Probe", "探针",
            "Properties", "属性",
            "Property Definitions", "属性定义",
            "Property", "属性",
            "Quick Reports", "快速报告",
            "Quickplace", "快速放置",
            "Ratsnest", "鼠线",
            "Recent Designs", "最近的设计",
            "Rectangle", "非填充型矩形",
            "Rectangular", "长方形",
            "Redo", "恢复",
            "Refresh", "刷新",
            "Relative Copy", "镜像复制",
            "Relative Move", "镜像移动",
            "Rename", "重命名",
            "Replace SQ Temporary", "替换SQ封装",
            "Replace", "替换",
            "Reports", "报告",
            "Resequence", "重新排序",
            "Reset UI to Cadence Default", "复位工具栏",
            "Reset UI to All Toolbars", "复位工具栏",
            "Resize/Respace Diff Pairs", "调整差分对大小和间隔",
            "Resize/Respace", "调整大小和间隔",
            "Restore All", "还原全部",
            "Restore Default Flow", "还原默认流程",
            "Restore", "还原",
            "RF-PCB", "射频",
            "Room Outline", "区域轮廓",
            "Room", "区域内的",
            "Route Automatic", "自动布线",
            "Route Custom", "布线定义",
            "Route Editor", "布线编辑",
            "Route Keepin", "布线范围内",
            "Route Keepout", "布线范围外",
            "Route Net(s) By Pick", "通过选择网络布线",
            "Route", "布线",
            "Router Checks", "布线检查",
            "Router", "布线",
            "Same Net Spacing", "同名线间距",
            "Save As", "另存为",
            "Save", "保存",
            "Save Settings", "保存设置",
            "Script", "脚本",
            "Search", "搜索",
            "Segments Over Voids", "高亮走线跨浮空",
            "Select Shape or Void/Cavity", "选择形状或空洞和空腔",
            "Selected", "选择",
            "Setup", "设置",
            "Shape Keepout", "Shape范围外",
            "Shape", "形状",
            "Shape Operations", "形状操作",
            "Shape Degassing", "打矩形孔",
            "Show All", "显示所有",
            "Show Bundles", "显示线束",
            "Show Rats", "显示鼠线",
            "Show Router Plan", "显示走线规划",
            "Show", "显示",
            "SI Design Audit", "SI设计审核",
            "SI Design Setup", "SI设计设置",
            "Signal Integrity", "信号完整性",
            "Single Segment Connect", "单段走线",
            "Silkscreen", "丝印",
            "Slide Flow", "滑动流程",
            "Slide", "滑动",
            "Snake Router", "蛇形走线",
            "Software Updates", "软件升级",
            "Spacing Net Overrides", "间距线重载",
            "Spacing", "间距",
            "Spatial", "空间的",
            "Spin", "旋转",
            "Split Bundle", "拆分线束",
            "Split Plane", "拆分平面",
            "Split View", "拆分视图",
            "Spread Between Voids", "浮空间蔓延",
            "Status", "状态",
            "Structures", "结构",
            "Step Package Mapping", "结构封装映射",
            "STEP", "STEP文件",
            "Strip design", "去除设计",
            "Stream (GDSII)", "GDSII文件",
            "Stream Out(GDSII)", "流输出(GDSII)",
            "Stroke Editor", "鼠标右键编辑",
            "Sub-Drawing", "子图",
            "Subclasses", "子类",
            "Swap Views", "交换视图",
            "Swap", "交换",
            "Symbol Spreadsheet", "封装转电子表格",
            "Symbols", "封装",
            "Techfile", "TCF文件",
            "Techfile", "TCF文件",
            "Technology File Compare", "工艺文件比较",
            "Terminator Assignment", "端接器分配",
            "Testprep", "测试准备",
            "Teardrop / Tapered Trace", "泪滴",
            "Text", "文本",
            "Thieving", "平衡铜",
            "Timing Vision", "时间视觉",
            "to Spatial", "到空间",
            "to Topological", "到拓扑",
            "Tools", "工具",
            "Top Grids", "顶层栅格",
            "Top", "顶层",
            "Topological", "拓扑",
            "Topology Extract", "拓扑提取",
            "Transmission Line Calculator", "传输线计算",
            "Undo", "撤销",
            "Unmark", "非标志",
            "UnMiter By Pick", "通过选择非斜接",
            "Unplace", "未摆放",
            "Unplanned Rats", "未拉鼠线",
            "Unplanned", "规划外",
            "Unselected", "未选择的",
            "Unsupported Prototypes", "不支持的原型",
            "Unused Pads Suppression", "无用焊盘抑制",
            "Up Hierarchy", "调高等级",
            "Update DRC", "更新DRC",
            "Update Symbols", "更新Symbol",
            "User Preferences", "用户偏好设置",
            "Utilities", "实用工具",
            "Utility Tools", "实用工具",
            "UI Settings", "UI设置",
            "Variants", "派生",
            "Vertex", "顶点",
            "Via Array", "过孔陈列",
            "Via Arrays", "过孔陈列",
            "Via Keepout", "过孔范围外",
            "Via Structure", "过孔结构",
            "Via-Via Line Fattening", "Via-Via线变粗",
            "View", "查看",
            "Viewlog", "查看日志",
            "Visibility", "可见窗口",
            "Vision Manager", "视觉管理器",
            "Waive DRCs", "忽略DRC",
            "Waive", "忽略",
            "Web Collaboration", "网络互动",
            "Web Resources", "Web 资源",
            "What's New", "最新动态",
            "Window DRC", "窗口DRC",
            "Window", "窗口内的",
            "Windows", "窗口",
            "Wire Keepout", "线范围外",
            "Wire Bond Edit", "绑定线编辑",
            "Wire Bond", "绑定线",
            "Wire Bond Report", "绑定线报告",
            "World View", "全局视图",
            "Workflow Manager", "工作流管理器",
            "Xtalk Table", "串扰表",
            "Z-Copy", "Z-复制",
            "Z-Copy Shape", "Z-拷贝形状",
            "Zoom By Points", "按点缩放",
            "Zoom Center", "缩放中心",
            "Zoom Fit", "适合页面",
            "Zoom In", "放大",
            "Zoom Out", "缩小",
            "Zoom Previous", "缩放上一个",
            "Zoom World", "缩放全局",
            "Zones", "区域",

                 //报告菜单
                 "Assigned Function Report", "分配功能报告",
                 "Bill of Material Report", "物料清单报告",
                 "Bill of Material Report (Condensed)", "物料清单报告(统计)",
                 "Cadence Schematic Feedback Report", "Cadence原理图反馈报告",
                 "Component Pin Report", "元器件引脚报告",
                 "Component Report", "元器件报告",
                 "Cross-Section Report", "横截面报告",
                 "Dangling Lines Via and Antenna Report", "悬空线报告",
                 "Design Partition Report", "设计报告",
                 "Design Rules Check (DRC) Report", "DRC报告",
                 "Design Rules Net Shorts Check (DRC) Report", "DRC报告-简要",
                 "Diffpair Gap Report", "差分间距报告",
                 "Etch Detailed Length Report", "走线长度报告-详细",
                 "Etch Length by Layer Report", "走线长度报告-层",
                 "Etch Length by Layer and Width Report", "走线长度报告-层和线宽",
                 "Etch Length by Net Report", "走线长度报告-信号",
                 "Etch Length by Pin Pair Report", "走线长度报告-引脚",
                 "Film Area Report", "光绘面积比报告",
                 "Film Area Short Report", "光绘面积比报告-简要",
                 "Function Pin Report", "功能报告-引脚",
                 "Function Report", "功能报告",
                 "Missing Fillets Report", "缺失倒角报告",
                 "Min Airgap", "最小空隙",
                 "Module Report", "模块报告",
                 "Net List Report", "信号列表报告",
                 "Net Loop Report", "信号循环报告",
                 "Net Single Pin and No Pin", "信号单引脚和无引脚报告",
                 "Netin (back anno)", "网表导入-返回",
                 "Netin (non-back)", "网表导入-无返回",
                 "Padstack Definition Report", "焊盘定义报告",
                 "Padstack Usage Report", "焊盘使用报告",
                 "Pin Swap Report", "引脚交换报告",
                 "Placed Component Report", "摆放完元器件报告",
                 "Properties on Nets Report", "信号上属性报告",
                 "Route Jumper Report", "走线跳转报告",
                 "Shape Dynamic State", "形状动态状态",
                 "Shape Islands", "形状孤岛",
                 "Shape No Net", "无信号形状",
                 "Shape Report", "形状报告",
                 "Shape Edit", "形状编辑",
                 "Slot Hole Report", "长孔报告",
                 "Spare Function Report", "备用功能报告",
                 "Summary Drawing Report", "总结图报告",
                 "Symbol Availability Check", "封装可用性检查",
                 "Symbol Library Path Report", "封装库路径报告",
                 "Symbol Pin Report", "封装引脚报告",
                 "Testprep Report", "测试点报告",
                 "Unassigned Functions Report", "未定义功能报告",
                 "Unconnected Pins Report", "未连引脚报告",
                 "Unplaced Components Report", "未放器件报告",
                 "Unused Blind/Buried Via Report", "未用盲埋孔报告",
                 "User Schedule (back anno)", "用户表-回调",
                 "Via List by Net Report", "过孔列表-按信号报告",
                 "Via List by Net and Layer Report", "过孔列表-按信号和层报告",
                 "Waived Design Rules Check Report", "忽略DRC报告",
                 "Waived Design Rules Shorts Check (DRC) Report", "忽略DRC报告-简要",

                 //布线器菜单
                 "Layout", "布线"          ,
                 "Dimension", "测量"       ,
                 
                 //符号编辑器菜单
                 "Create Symbol", "创建封装" ,
                 "Create Device", "创建驱动文件" ,
                 "CSV Pin File","CSV引脚文件" ,
                 "On-Line DRC","在线DRC",
                 "Select Shape or Void","选择形状或空洞",
                 "Manual Void","手动空洞",
                 "About Symbol","关于",
                 "Renumber Pins","重编号引脚",

                 // 封装右键菜单
                 "Connections", "连接"      ,
                 "Filled Shape", "多边形"  ,
                 "Labels", "标签"          ,
                 "RefDes", "参考位号"      ,
                 "Device", "驱动文件"      ,
                 "Value", "值"             ,
                 "Tolerance", "公差"       ,
                 "Part Number", "Part料号" 
        };
    }
}
