using Luban;

namespace cfg.construction
{ 
public enum ConstructionTag
{
    /// <summary>
    /// 容器
    /// </summary>
    tag_container = 1,
    /// <summary>
    /// 生产
    /// </summary>
    tag_production = 2,
    /// <summary>
    /// 资源点
    /// </summary>
    tag_resource = 3,
    tag_feeder = 4,
}

}
