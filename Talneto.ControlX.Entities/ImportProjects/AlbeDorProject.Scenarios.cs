using Talneto.ControlX.Entities.Scenarios;
using Talneto.ControlX.Entities.Scenarios.Effects;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;


namespace Talneto.ControlX.Entities.ImportProjects;


#region 1. 顶层工程 JSON 模型（注解更新）

/// <summary>顶层工程配置模型（对应完整JSON）</summary>
public sealed class AlbeDorProject
{
    // 注解：1. 工程文件格式标识 - 工程文件格式标记，值为"AlbeDor-ControlX"
    public string format { get; set; } = "";

    // 注解：2. 工程文件格式版本 - 工程文件格式版本，当前为"3.0"
    public string version { get; set; } = "";

    // 注解：3. 工控X 接收 & 发送目标地址 - 工控X使用的IP地址
    public string IpAddress { get; set; } = "";

    // 注解：4. 显示屏尺寸 - 显示屏或投影的总尺寸，单位mm
    public float DisplayGraphWidth { get; set; } = 5056f;
    /// <summary>
    /// Defaults apply only when a JSON file omits these fields; an explicit value in the file
    /// replaces them.
    /// </summary>
    public float DisplayGraphHeight { get; set; } = 2720f;

    // 注解：5. 灯光信号传输开始地址 - Art-Net 协议数据传输的起始IP地址，一组参数
    public string net0IpAddress { get; set; } = "2.0.0.1";

    // 注解：6. 灯光信号灯具编码区域IP列表 - 拆分编码区域，一组参数
    public List<AlbeDorProjectIp> Ips { get; set; } = [];

    // 注解：7. 情景列表 - 每个情景的参数，多组参数集合
    public List<Scenario> Scenarios { get; set; } = [];

    // 注解：8. 激光情景列表 - 激光情景参数集合（同情景字段结构，独立类型）
    public List<LaserScenario> LaserScenarios { get; set; } = [];
}

#endregion
