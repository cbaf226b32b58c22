// Stand-in for the studio framework's console variables (Scaffold.Console ICVarManager, BoolCVar, FloatCVar, EnumCVar), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Scaffold.Console
{
    /// <summary>The registry of console variables, each named by its id and owned by the object that registered it.</summary>
    public interface ICVarManager
    {
        void Register(CVar cvar);

        /// <summary>Removes every variable the owner registered.</summary>
        void UnregisterAll(object owner);

        /// <summary>The variable with the id (case-insensitive), or null.</summary>
        CVar Find(string id);
    }

    /// <summary>A named value read and written through its owner's getter and setter.</summary>
    public abstract class CVar
    {
        protected CVar(string id, object owner, string description)
        {
            Id = id;
            Owner = owner;
            Description = description;
        }

        public string Id { get; }

        public object Owner { get; }

        public string Description { get; }

        /// <summary>The current value as typed at the console.</summary>
        public abstract string ValueText { get; }

        /// <summary>Sets the value from typed text; false (with the reason) when the text is not a valid value.</summary>
        public abstract bool TrySetValueText(string text, out string error);

        /// <summary>Raised after each set, so the manager keeps the value.</summary>
        internal Action<CVar> Changed;
    }

    public class BoolCVar : CVar
    {
        readonly Func<bool> m_Get;
        readonly Action<bool> m_Set;

        public BoolCVar(string id, object owner, string description, Func<bool> get, Action<bool> set)
            : base(id, owner, description)
        {
            m_Get = get;
            m_Set = set;
        }

        public bool Value
        {
            get => m_Get();
            set
            {
                m_Set(value);
                Changed?.Invoke(this);
            }
        }

        public override string ValueText => Value ? "true" : "false";

        public override bool TrySetValueText(string text, out string error)
        {
            switch ((text ?? "").Trim().ToLowerInvariant())
            {
                case "true": case "1": case "on": case "yes":
                    Value = true;
                    break;
                case "false": case "0": case "off": case "no":
                    Value = false;
                    break;
                default:
                    error = $"'{text}' is not true or false";
                    return false;
            }

            error = null;
            return true;
        }
    }

    /// <summary>A float variable; with a range, values are clamped into it.</summary>
    public class FloatCVar : CVar
    {
        readonly Func<float> m_Get;
        readonly Action<float> m_Set;

        public FloatCVar(string id, object owner, string description, Func<float> get, Action<float> set, FloatRange range = null)
            : base(id, owner, description)
        {
            m_Get = get;
            m_Set = set;
            Range = range;
        }

        public FloatRange Range { get; }

        public float Value
        {
            get => m_Get();
            set
            {
                m_Set(Range != null ? Range.Clamp(value) : value);
                Changed?.Invoke(this);
            }
        }

        public override string ValueText => Value.ToString(CultureInfo.InvariantCulture);

        public override bool TrySetValueText(string text, out string error)
        {
            if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
            {
                error = $"'{text}' is not a number";
                return false;
            }

            Value = value;
            error = null;
            return true;
        }
    }

    /// <summary>A variable that takes one of a fixed list of names.</summary>
    public class EnumCVar : CVar
    {
        readonly Func<string> m_Get;
        readonly Action<string> m_Set;

        public EnumCVar(string id, object owner, string description, Func<string> get, Action<string> set, string[] values)
            : base(id, owner, description)
        {
            m_Get = get;
            m_Set = set;
            Values = values ?? new string[0];
        }

        public string[] Values { get; }

        public string Value
        {
            get => m_Get();
            set
            {
                if (!Values.Contains(value))
                {
                    throw new ArgumentException($"'{value}' is not a value of {Id}");
                }

                m_Set(value);
                Changed?.Invoke(this);
            }
        }

        public override string ValueText => Value;

        public override bool TrySetValueText(string text, out string error)
        {
            var value = Values.FirstOrDefault(v => string.Equals(v, text, StringComparison.OrdinalIgnoreCase));
            if (value == null)
            {
                error = $"'{text}' is not one of: {string.Join(", ", Values)}";
                return false;
            }

            Value = value;
            error = null;
            return true;
        }
    }

    /// <summary>
    /// The console variables of a console. The values set are kept in <c>persistentDataPath/cvars.json</c>, and a
    /// variable registered later (in this run or the next) starts from its kept value.
    /// </summary>
    internal sealed class CVarManager : ICVarManager
    {
        readonly List<CVar> m_CVars = new List<CVar>();
        Dictionary<string, string> m_Kept;

        static string FilePath => Path.Combine(UnityEngine.Application.persistentDataPath, "cvars.json");

        public IEnumerable<CVar> All => m_CVars;

        public void Register(CVar cvar)
        {
            if (cvar == null)
            {
                return;
            }

            // A variable registered again under the same id replaces the older one.
            m_CVars.RemoveAll(existing => string.Equals(existing.Id, cvar.Id, StringComparison.OrdinalIgnoreCase));
            m_CVars.Add(cvar);

            m_Kept ??= File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
            if (m_Kept.TryGetValue(cvar.Id, out var kept))
            {
                cvar.TrySetValueText(kept, out _);
            }
            cvar.Changed = Keep;
        }

        void Keep(CVar cvar)
        {
            m_Kept[cvar.Id] = cvar.ValueText;
            Directory.CreateDirectory(UnityEngine.Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(m_Kept));
        }

        public void UnregisterAll(object owner) => m_CVars.RemoveAll(cvar => ReferenceEquals(cvar.Owner, owner));

        public CVar Find(string id) => m_CVars.FirstOrDefault(cvar => string.Equals(cvar.Id, id, StringComparison.OrdinalIgnoreCase));
    }
}
