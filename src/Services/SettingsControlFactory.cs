/*
 * Builds the editor controls for one configured binding. GetBindingOptions lists the binding types
 * allowed for a value type. GetBindingSettings looks the attribute's binding up in the current
 * manager, picks a builder by value type and binding type, and returns a new list of controls,
 * each seeded with its stored setting or a default. Every option GetBindingOptions offers has a
 * matching builder, and any other pair yields null. The manager can be swapped with resetBindings,
 * which affects only later calls.
 */
using System;
using System.Collections.Generic;
using FleetViewClient.Services;
using FMSConfig.Config;
using FMSLib.Bindings;
using FMSLib.Models;
using Newtonsoft.Json.Serialization;
using System.Data.OleDb;
using System.Windows.Controls;
using System.Windows;

namespace FMSConfig.Services
{
    public class SettingsControlFactory
    {
        /// <summary>
        /// Source of stored settings; it is read on each GetBindingSettings call and not cached in
        /// the factory.
        /// </summary>
        private ConfiguredBindingsManager bindings;

        public SettingsControlFactory(ConfiguredBindingsManager bindings)
        {
            this.bindings = bindings;
        }

        /// <summary>
        /// Controls built earlier keep the strings they were seeded with; only later builds read
        /// the new manager.
        /// </summary>
        public void resetBindings(ConfiguredBindingsManager newBindings)
        {
            bindings = newBindings;
        }

        public IReadOnlyCollection<BindingSettingsUserControl> GetBindingSettings(string attribute, BindingType type)
        {
            ConfiguredBinding binding = bindings.GetBinding(attribute);
            // Mismatched pairs fall through to null: a NUMBER binding asked for STATIC, or a
            // STRING binding asked for ON_CHANGE, gets null, so callers must check the result.
            if (binding.ValueType == FMSLib.Bindings.ValueType.NUMBER)
            {
                switch(type)
                {
                    case BindingType.ON_CHANGE: return GetAnalogChannelOnChangeSettings(binding);
                    case BindingType.RUNNING_HOURS: return GetRunningHoursSettings(binding);
                }
            }
            else if (binding.ValueType == FMSLib.Bindings.ValueType.GEO_LOCATION)
            {
                if (type == BindingType.GEO_LOCATION) return GetGeoLocationSettings(binding);
            }
            else if (binding.ValueType == FMSLib.Bindings.ValueType.STRING)
            {
                switch (type)
                {
                    case BindingType.ANALOG_TIME: return GetAnalogTimeStringSettings(binding);
                    case BindingType.ANALOG_DATETIME: return GetAnalogDateStringSettings(binding);
                }
                // The second switch covers the remaining STRING types; together the two switches
                // handle all four STRING options.
                switch (type)
                {
                    case BindingType.STATIC: return GetStaticStringSettings(binding);
                    case BindingType.ANALOG_STRING: return GetAnalogStringSettings(binding);
                }
            }
            // Also reached for any value type outside these three.
            return null;
        }

        /// <summary>
        /// Returns a new list on each call, and null for any other value type.
        /// </summary>
        public IReadOnlyCollection<BindingType> GetBindingOptions(FMSLib.Bindings.ValueType type)
        {
            if (type == FMSLib.Bindings.ValueType.NUMBER)
            {
                return new List<BindingType> { BindingType.ON_CHANGE, BindingType.RUNNING_HOURS };
            }
            else if (type == FMSLib.Bindings.ValueType.GEO_LOCATION)
            {
                return new List<BindingType> { BindingType.GEO_LOCATION };
            }
            else if (type == FMSLib.Bindings.ValueType.STRING)
            {
                return new List<BindingType> { BindingType.STATIC, BindingType.ANALOG_STRING, BindingType.ANALOG_DATETIME, BindingType.ANALOG_TIME };
            }

            return null;
        }


        private IReadOnlyCollection<BindingSettingsUserControl> GetAnalogChannelOnChangeSettings(ConfiguredBinding binding)
        {
            // Channel's lookup fills Unit, TagName, Description, Min, AlarmLow, AlarmLimit, Max
            // and Decimal Round Digit from this same list when these controls sit in one
            // SettingsPanel. Timeout and Min. Deviation are changed only by the user. The defaults
            // are channel 0, timeout 5, minimum deviation 1 and one rounding digit.
            return new List<BindingSettingsUserControl>
            {
                new NumericBindingSetting ("Channel", binding.GetStringSetting("Channel" , "0") ),
                new StringBindingSetting ("Unit", binding.GetStringSetting("Unit" , "") ),
                new StringBindingSetting ("TagName", binding.GetStringSetting("TagName" , "") ),
                new StringBindingSetting ("Description", binding.GetStringSetting("Description" , "") ),
                new NumericBindingSetting ("Min", binding.GetStringSetting("Min" , "") ),
                new NumericBindingSetting ("AlarmLow", binding.GetStringSetting("AlarmLow" , "") ),
                new NumericBindingSetting ("AlarmLimit", binding.GetStringSetting("AlarmLimit" , "") ),
                new NumericBindingSetting ("Max", binding.GetStringSetting("Max" , "") ),
                new NumericBindingSetting ("Timeout", binding.GetStringSetting("Timeout" , "5") ),
                new NumericBindingSetting ("Min. Deviation", binding.GetStringSetting("Min. Deviation" , "1") ),
                new StringBindingSetting ("Color", binding.GetStringSetting("Color" , "") ),
                new StringBindingSetting ("Decimal Round Digit", binding.GetStringSetting("Decimal Round Digit" , "1") )
            };
        }

        private IReadOnlyCollection<BindingSettingsUserControl> GetGeoLocationSettings(ConfiguredBinding binding)
        {
            // Both position channels default to 0, and the timeout defaults to 60 here versus 5
            // for on-change channels.
            return new List<BindingSettingsUserControl>
            {
                new NumericBindingSetting ("Latitude channel", binding.GetStringSetting("Latitude channel" , "0") ),
                new NumericBindingSetting ("Longitude channel", binding.GetStringSetting("Longitude channel" , "0") ),
                new NumericBindingSetting ("Timeout", binding.GetStringSetting("Timeout" , "60") )
            };
        }

        private IReadOnlyCollection<BindingSettingsUserControl> GetStaticStringSettings(ConfiguredBinding binding)
        {
            // A single free-text value with no channel involved.
            return new List<BindingSettingsUserControl>
            {
                new StringBindingSetting ("Static Value", binding.GetStringSetting("Static Value" , "") ),
            };
        }

        private IReadOnlyCollection<BindingSettingsUserControl> GetAnalogTimeStringSettings(ConfiguredBinding binding)
        {
            // A Channel lookup here finds no sibling to fill, since none of the keys it targets
            // are in this list.
            return new List<BindingSettingsUserControl>
            {
                new NumericBindingSetting ("Channel", binding.GetStringSetting("Channel" , "0") ),
                new StringBindingSetting ("Time format", binding.GetStringSetting("Time format" , "HH:mm:ss") )
            };
        }

        private IReadOnlyCollection<BindingSettingsUserControl> GetAnalogDateStringSettings(ConfiguredBinding binding)
        {
            // Same shape as the time settings, with a MM/dd/yyyy default date format.
            return new List<BindingSettingsUserControl>
            {
                new NumericBindingSetting ("Channel", binding.GetStringSetting("Channel" , "0") ),
                new StringBindingSetting ("Date format", binding.GetStringSetting("Date format" , "MM/dd/yyyy") )
            };
        }

        private IReadOnlyCollection<BindingSettingsUserControl> GetRunningHoursSettings(ConfiguredBinding binding)
        {
            // The Channel lookup here fills TagName and Description and clears Decimal Round
            // Digit; Timeout defaults to 60.
            return new List<BindingSettingsUserControl>
            {
                new NumericBindingSetting ("Channel", binding.GetStringSetting("Channel" , "0") ),
                new NumericBindingSetting ("Timeout", binding.GetStringSetting("Timeout" , "60") ),
                new StringBindingSetting ("TagName", binding.GetStringSetting("TagName" , "") ),
                new StringBindingSetting ("Description", binding.GetStringSetting("Description" , "") ),
                new StringBindingSetting ("Decimal Round Digit", binding.GetStringSetting("Decimal Round Digit" , "1") )
            };
        }

        private IReadOnlyCollection<BindingSettingsUserControl> GetAnalogStringSettings(ConfiguredBinding binding)
        {
            // The pair list defaults to "[]", which AnalogStringComboSetting parses into an empty
            // list; the Channel lookup here fills only TagName and Description.
            return new List<BindingSettingsUserControl>
            {
                new StringBindingSetting ("Default String", binding.GetStringSetting("Default String" , "") ),
                new NumericBindingSetting ("Channel", binding.GetStringSetting("Channel" , "0") ),
                new AnalogStringComboSetting ("String Analog Bindings", binding.GetStringSetting("String Analog Bindings" , "[]")),
                new StringBindingSetting ("TagName", binding.GetStringSetting("TagName" , "") ),
                new StringBindingSetting ("Description", binding.GetStringSetting("Description" , "") )
            };
        }
    }
}
