/*
 * One flyout menu entry: an ID, the Title shown and a target page type.
 */
using System;

namespace OBRANOR
{
    public class FlyoutMenuPageItem
    {
        public int ID { get; set; }
        public string Title { get; set; }
        public Type TargetType { get; set; }
    }
}
