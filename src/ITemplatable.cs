/// <summary>
/// A UI object that UITemplates can clone from a template and cache by TemplateName.
/// </summary>
public interface ITemplatable
{
    bool IsTemplate { get; set; }
    string TemplateName { get; set; }
}
