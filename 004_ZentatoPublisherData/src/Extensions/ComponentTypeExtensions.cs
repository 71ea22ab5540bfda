/*
 * Maps a component type DTO to a ComponentType entity and returns null for a null response; the
 * constructor takes the id, the maximum number of publications and the name, in that order.
 */
using Zentato.Publisher.Model.Components.DTOs;
using Zentato.Publisher.Model.Components.Entities;

namespace Zentato.Publisher.Data.Extensions
{
	internal static class ComponentTypeExtensions
	{
		internal static ComponentType MapToEntity(this ComponentTypeGetResponse componentTypeGetResponse)
		{
			return componentTypeGetResponse == null
				? null
				: new ComponentType(
						componentTypeGetResponse.ComponentTypeId,
						componentTypeGetResponse.MaxPublications,
						componentTypeGetResponse.Name);
		}
	}
}
