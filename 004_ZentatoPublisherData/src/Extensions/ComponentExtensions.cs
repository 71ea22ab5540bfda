/*
 * Turns component DTOs from the service into Component entities, either one at a time or as a
 * sequence ordered by name.
 */
using Zentato.Publisher.Model.Components.DTOs;
using Zentato.Publisher.Model.Components.Entities;
using System.Collections.Generic;
using System.Linq;

namespace Zentato.Publisher.Data.Extensions
{
	internal static class ComponentExtensions
	{
		/// <summary>
		/// A null response maps to null, and the nested component type goes through its own mapper,
		/// so a missing type becomes a null ComponentType.
		/// </summary>
		internal static Component MapToEntity(this ComponentGetResponse componentGetResponse)
		{
			return componentGetResponse == null
				? null
				: new Component(
						componentGetResponse.Name,
						componentGetResponse.FriendlyName,
						componentGetResponse.ComponentTypeGetResponse.MapToEntity(),
						componentGetResponse.ComponentId,
						componentGetResponse.ComponentTypeId);
		}

		internal static IEnumerable<Component> MapToEntities(this IEnumerable<ComponentGetResponse> componentsGetResponse)
		{
			if (componentsGetResponse == null)
				return null;

			var components = new List<Component>();

			foreach (var component in componentsGetResponse)
				components.Add(component.MapToEntity());

			// The list is filled at once, but OrderBy runs lazily and sorts again on each
			// enumeration, so names "b", "a" are returned as "a", "b".
			return components.OrderBy(a => a.Name);
		}
	}
}
