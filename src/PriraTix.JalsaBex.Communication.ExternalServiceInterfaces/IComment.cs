/*
 * Describes an issue comment: text, date, author title, email and avatar URL, plus a ViewpointId
 * with snapshot and thumbnail URLs for comments attached to a viewpoint.
 */
using System;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	public interface IComment
	{
		int Id { get; set; }
		int IssueId { get; set; }
		string Value { get; set; }
		DateTime Date { get; set; }
		string AuthorTitle { get; set; }
		string AuthorEmail { get; set; }
		string AuthorAvatarUrl { get; set; }
		int ViewpointId { get; set; }
		string SnapshotUrl { get; set; }
		string ThumbnailUrl { get; set; }
	}
}
