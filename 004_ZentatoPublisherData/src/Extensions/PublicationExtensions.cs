/*
 * Converts publication DTOs from the service into Publication entities, either singly or as a
 * list.
 */
using System;
using System.Collections.Generic;
using Zentato.Publisher.Model.Publications.DTOs;
using Zentato.Publisher.Model.Publications.Entities;

namespace Zentato.Publisher.Data.Extensions
{
	internal static class PublicationExtensions
	{
		internal static Publication MapToEntity(this PublicationGetResponse publicationGetResponse)
		{
			// Null input gives null; otherwise each field is passed by position, so this argument
			// order has to match the parameter order of the Publication constructor.
			return publicationGetResponse == null
				? null
				: new Publication(
						publicationGetResponse.PublicationId,
						publicationGetResponse.Active,
						publicationGetResponse.ComponentId,
						publicationGetResponse.Description,
						publicationGetResponse.Lenght,
						publicationGetResponse.PublicationDate,
						publicationGetResponse.StorageRelativeFilesPath,
						publicationGetResponse.StorageUri,
						publicationGetResponse.Version,
						publicationGetResponse.ReleaseAnnotation);
		}

		/// <summary>
		/// Unlike the component mapper, this keeps the input order and returns a filled List; a
		/// null element in the input becomes a null entry in the result.
		/// </summary>
		internal static List<Publication> MapToEntities(this IEnumerable<PublicationGetResponse> publicationGetResponses)
		{
			if (publicationGetResponses == null)
				return null;

			var publications = new List<Publication>();

			foreach (var publication in publicationGetResponses)
				publications.Add(publication.MapToEntity());

			return publications;
		}
	}
}
