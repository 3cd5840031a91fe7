/*
 * Routes each lookup key of the form "prefix:key" to the IStringLocalizer registered under that
 * prefix, and sends keys without a prefix to the one registered under the empty name. The
 * localizers are built from the StringLocalizationResource entries on the first lookup and cached
 * in a frozen dictionary keyed by resource name. GetAllStrings merges the strings of every
 * localizer and puts the prefix back in front of their names.
 */
using Microsoft.Extensions.Localization;
using System.Collections.Frozen;

namespace Welrevel.Extensions.Localization;

partial class CompositeStringLocalizer : IStringLocalizer
{
    private readonly IStringLocalizerFactory _localizerFactory;
    /// <summary>
    /// This sequence is enumerated only when the dictionary is first built.
    /// </summary>
    private readonly IEnumerable<StringLocalizationResource> _resources;
    /// <summary>
    /// Stays null until the first lookup fills it; after that, lookups read it without taking the
    /// lock.
    /// </summary>
    private FrozenDictionary<string, IStringLocalizer>? _localizerDictionary;
    private readonly Lock _lock;

    public CompositeStringLocalizer(
        IStringLocalizerFactory localizerFactory,
        IEnumerable<StringLocalizationResource> resources
        )
    {
        _localizerFactory = localizerFactory;
        _resources=resources;
        _lock = new();
    }

    public LocalizedString this[string name]
    {
        get
        {
            // A colon splits the key only if it comes after the first character, so
            // "Errors:NotFound" asks the "Errors" localizer for "NotFound".
            var separatorIndex = name.IndexOf(':');
            if (separatorIndex > 0)
            {
                var localizer = GetOrCreateLocalizer(name[..separatorIndex]);
                LocalizedString localizedString;
                if (localizer == null)
                {
                    localizedString = null;
                }
                else
                {
                    localizedString = localizer.GetString(name[(separatorIndex + 1)..]);
                }
                // If no localizer has that prefix, or it returns null, the whole key, such as
                // "Errors:NotFound", is returned as both name and value.
                return localizedString ?? new LocalizedString(name, name);
            }
            else
            {
                // Keys with no colon (index -1) or a leading colon (index 0) arrive here. The
                // slice below passes "Title" through unchanged and turns ":Title" into "Title".
                var localizer = GetOrCreateLocalizer(string.Empty);
                LocalizedString localizedString;
                if (localizer == null)
                {
                    localizedString = null;
                }
                else
                {
                    localizedString = localizer.GetString(name[(separatorIndex + 1)..]);
                }
                return localizedString ?? new LocalizedString(name, name);
            }
        }
    }

    public LocalizedString this[string name, params object[] arguments]
    {
        get
        {
            // Routing is the same as in the single-argument indexer, and the arguments go only to
            // the chosen localizer for formatting.
            var separatorIndex = name.IndexOf(':');
            if (separatorIndex > 0)
            {
                var localizer = GetOrCreateLocalizer(name[..separatorIndex]);
                LocalizedString localizedString;
                if (localizer == null)
                {
                    localizedString = null;
                }
                else
                {
                    localizedString = localizer.GetString(name[(separatorIndex + 1)..], arguments);
                }
                return localizedString ?? new LocalizedString(name, name);
            }
            else
            {
                var localizer = GetOrCreateLocalizer(string.Empty);
                LocalizedString localizedString;
                if (localizer == null)
                {
                    localizedString = null;
                }
                else
                {
                    localizedString = localizer.GetString(name[(separatorIndex + 1)..], arguments);
                }
                return localizedString ?? new LocalizedString(name, name);
            }
        }
    }

    public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures)
    {
        // This call only makes sure the dictionary is built before it is enumerated.
        GetOrCreateLocalizer(string.Empty);
        foreach (var (name, localizer) in _localizerDictionary!)
        {
            foreach (var item in localizer.GetAllStrings(includeParentCultures))
            {
                // Names from the empty-named localizer are kept as they are. Others get the
                // prefix, so "NotFound" from "Errors" becomes "Errors:NotFound", the same key the
                // indexers accept.
                yield return name.Length == 0 ? item : new LocalizedString($"{name}:{item.Name}", item.Value, item.ResourceNotFound, item.SearchedLocation);
            }
        }
    }

    private IStringLocalizer? GetOrCreateLocalizer(string suffix)
    {
        if (_localizerDictionary == null)
        {
            using (_lock.EnterScope())
            {
                List<KeyValuePair<string, IStringLocalizer>> entries = [];
                
                foreach (var resource in _resources)
                {
                    // A resource without a type is looked up by base name and location, and a
                    // typed resource is looked up by its type.
                    if (resource.ResourceType == null)
                    {
                        entries.Add(new(resource.Name, _localizerFactory.Create(resource.BaseName,resource.Location)));

                    }
                    else
                    {
                        entries.Add(new(resource.Name, _localizerFactory.Create(resource.ResourceType)));
                    }
                }
                _localizerDictionary = entries.ToFrozenDictionary();
            }

        }
        // An unknown name leaves result null, which the indexers turn into the echoed key.
        _localizerDictionary.TryGetValue(suffix, out var result);
        return result;
    }
}
