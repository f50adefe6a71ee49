/*
 * One node of a binding tree: a name and attribute, optional value and binding types, a settings
 * map and child nodes that nest to any depth.
 */
using FleetViewClient.Helper;
using FMSLib.Bindings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace FMSConfig
{
    public class BindingTreeViewModel
    {
        public String Name { get; set; }
        public String Attribute { get; set; }
        public FMSLib.Bindings.ValueType? ValueType { get; set; }
        public BindingType? BindingType { get; set; }
        public Dictionary<string, string> settings { get; set; }
        public ObservableCollection<BindingTreeViewModel> Children { get; set; }

        /// <summary>
        /// A null or empty Children list both count as a leaf.
        /// </summary>
        public bool IsParentNode()
        {
            return Children != null && Children.Count > 0;
        }
    }
}
