/*
 * Plain data holder for a toolbar group: a title, its items and an arbitrary tag object.
 */
namespace Shared.WPF.Controls
{
    public class ToolbarGroup
    {
        public string Title
        {
            get;set;
        }

        public ToolbarItem[] Items 
        { 
            get;set;
        }

        public object Tag 
        { 
            get; set; 
        }
    }
}
