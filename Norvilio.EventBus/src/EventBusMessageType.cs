/*
 * Maps event classes to string or integer discriminators and builds JSON options that serialize
 * IEvent polymorphically. The extension methods store each mapping as a singleton
 * EventBusMessageType instance in the service collection. The builder takes the collected list
 * and, through a resolver modifier, adds each entry as a derived type of IEvent.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace Norvilio.EventBus;

public class EventBusMessageType
{
	public required Type Type { get; init; }
	/// <summary>
	/// Holds a string or an int, the two kinds the registration methods create; the builder casts
	/// any non-string value to int.
	/// </summary>
	public required object Discriminator { get; init; }
}

public static class EventBusTypeServiceCollectionExtensions
{
	public static IServiceCollection AddEventBusMessageType<T>(this IServiceCollection services, string discriminator) where T : class
	{
		// Only string discriminators are compared here, so "1" and the int 1 can both be
		// registered.
		if (services.Any(x =>
			x.ImplementationInstance is EventBusMessageType type &&
			type.Discriminator is string name &&
			name == discriminator))
		{
			throw new ArgumentException($"Discriminator '{discriminator}' areadly exists", nameof(discriminator));
		}

		return services.AddSingleton(new EventBusMessageType { Type = typeof(T), Discriminator = discriminator });
	}

	public static IServiceCollection AddEventBusMessageType<T>(this IServiceCollection services, int discriminator) where T : class
	{
		if (services.Any(x =>
			x.ImplementationInstance is EventBusMessageType type &&
			type.Discriminator is int name &&
			name == discriminator))
		{
			throw new ArgumentException($"Discriminator '{discriminator}' areadly exists", nameof(discriminator));
		}

		return services.AddSingleton(new EventBusMessageType { Type = typeof(T), Discriminator = discriminator });
	}
}

internal static class EventBusJsonSerializerOptionsBuilder
{
	public static JsonSerializerOptions Create(List<EventBusMessageType> types)
	{
		return new JsonSerializerOptions
		{
			TypeInfoResolver = new DefaultJsonTypeInfoResolver
			{
				Modifiers = { typeInfo =>
				{
					if (typeInfo.Type == typeof(IEvent))
					{
						ApplyDerivedTypes(typeInfo);
					}
				} }
			}
		};

		void ApplyDerivedTypes(JsonTypeInfo typeInfo)
		{
			if (typeInfo.Kind != JsonTypeInfoKind.Object)
				return;

			// If IEvent has no polymorphism options, no derived types are added.
			if (typeInfo.PolymorphismOptions is not { } polymorphism)
				return;

			foreach (var type in types)
			{
				// Equals compares the boxed values, so an entry whose discriminator is already
				// present is skipped rather than added twice.
				if (polymorphism.DerivedTypes.Any(x => Equals(x.TypeDiscriminator, type.Discriminator)))
					continue;

				if (type.Discriminator is string name)
				{
					polymorphism.DerivedTypes.Add(new JsonDerivedType(type.Type, name));
				}
				else
				{
					polymorphism.DerivedTypes.Add(new JsonDerivedType(type.Type, (int)type.Discriminator));
				}
			}
		}
	}
}
