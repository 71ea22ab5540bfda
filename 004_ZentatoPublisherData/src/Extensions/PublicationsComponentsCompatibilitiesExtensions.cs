/*
 * Maps compatibility records from service DTOs to entities, where each record ties a publication
 * to a compatible component and a compatibility version.
 */
using Zentato.Publisher.Model.Publications.DTOs;
using Zentato.Publisher.Model.Publications.Entities;
using System.Collections.Generic;

namespace Zentato.Publisher.Data.Extensions
{
	internal static class PublicationsComponentsCompatibilitiesExtensions
	{
		internal static PublicationsComponentsCompatibilities MapToEntity(this PublicationsComponentsCompatibilitiesGetResponse publicationsComponentsCompatibilitiesGetResponse)
		{
			// The null check comes before any property is read, so the constructor arguments are
			// evaluated only when the response is not null.
			return publicationsComponentsCompatibilitiesGetResponse == null
				? null
				: new PublicationsComponentsCompatibilities(
						publicationsComponentsCompatibilitiesGetResponse?.CompatibleComponentId,
						publicationsComponentsCompatibilitiesGetResponse.CompatibilityVersion,
						publicationsComponentsCompatibilitiesGetResponse.PublicationId);
		}

		/// <summary>
		/// Fills a List at once and returns it as IEnumerable in input order; a null collection
		/// returns null rather than an empty sequence, so callers need a null check, and null
		/// elements become null entries.
		/// </summary>
		internal static IEnumerable<PublicationsComponentsCompatibilities> MapToEntities(this IEnumerable<PublicationsComponentsCompatibilitiesGetResponse> publicationsComponentsCompatibilitiesGetResponses)
		{
			if (publicationsComponentsCompatibilitiesGetResponses == null)
				return null;

			var publicationsComponentsCompatibilities = new List<PublicationsComponentsCompatibilities>();

			foreach (var publicationsComponentsCompatibilitiesGetResponse in publicationsComponentsCompatibilitiesGetResponses)
				publicationsComponentsCompatibilities.Add(publicationsComponentsCompatibilitiesGetResponse.MapToEntity());

			return publicationsComponentsCompatibilities;
		}
	}
}
