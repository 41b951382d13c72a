/*
 * Wraps the PMS web API: authentication goes through a separately built authentication service,
 * while sign create, update, delete and attachment calls, reference-data fetches and the sign
 * download all go through the injected BaseClient. Each reference fetch maps the response's Data
 * rows into local entities, keeping the server identifier in PmsId, and returns an empty
 * collection when Success is false. GetSpeedSigns instead throws on a failed response and returns
 * deleted IDs, mapped signs and the server's check timestamp together.
 */
using Compass.Pms.Authentication.Models;
using Compass.Pms.Authentication.Services;
using Compass.SpeedLimit.Core.Entities;
using Compass.SpeedLimit.Core.Entities.RefEntities;
using SimpleResponse = Compass.SpeedLimit.Core.Models.SimpleResponse;
using Compass.SpeedLimit.Core.Interfaces;
using Compass.SpeedLimit.Core.Models;
using Compass.SpeedLimit.Core.PMSExceptions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Compass.SpeedLimit.Core.Services
{
	public class PmsWebServices : IPmsWebServices
	{
		#region -- Construcor --

		/// <summary>
		/// Shared HTTP client for every call in this class except AuthenticateUser.
		/// </summary>
		private readonly BaseClient _client;

		public PmsWebServices(BaseClient client)
		{
			_client = client;
		}

		#endregion
		#region -- Auth Call --

		/// <summary>
		/// Authenticate the specified username and password.
		/// </summary>
		/// <returns>The authenticate.</returns>
		/// <param name="username">Username.</param>
		/// <param name="password">Password.</param>
		public async Task<AuthenticateUserResponse> AuthenticateUser(string username, string password)
		{
			// A new authentication service is built on each call from AppConfig.ServiceUrl, so
			// this path does not use _client.
			var authenticationService = new PmsAuthenticationServices(AppConfig.ServiceUrl);
			return await authenticationService.AuthenticateUser(username, password);
		}

		#endregion
		#region - Pms Calls -

		public async Task<CreateSignResponse> CreateSign(CreateSignParameter sign)
		{
			return await _client.Post<CreateSignResponse, CreateSignParameter>(AppConfig.UrlCreateSign, sign);
		}

		public async Task<CreateSignResponse> UpdateSign(UpdateSignParameter sign)
		{
			// The update URL template is filled with sign.PmsSignId, so sign must not be null; the
			// reply is read as a CreateSignResponse.
			return await _client.Put<CreateSignResponse, UpdateSignParameter>(string.Format(AppConfig.UrlUpdateSign, sign.PmsSignId), sign);
		}

		public async Task<byte[]> GetSignAttachment(int attachmentPmsId, bool isThumbnail = true)
		{
			// Thumbnail is the default: GetSignAttachment(5) formats the thumbnail URL with 5, and
			// GetSignAttachment(5, false) formats the full attachment URL instead.
			var url = AppConfig.UrlGetSignAttachmentThumbnail;
			if (!isThumbnail)
			{
				url = AppConfig.UrlGetSignAttachment;
			}
			return await _client.GetImage(string.Format(url, attachmentPmsId));
		}

		public async Task<SimpleResponse> DeleteSign(int? signId)
		{
			return await _client.Delete<SimpleResponse>(string.Format(AppConfig.UrlDeleteSign, signId));
		}

		public async Task<Dictionary<Status, StatusSpeedLimit[]>> GetStatusSpeedLimit(DateTime lastSyncDateTime)
		{
			var statusLimitsData = await _client.Get<StatusLimitResponse>(AppConfig.UrlGetStatusSpeedLimit);
			// One working list is reused for every status; it is cleared per status and copied
			// with ToArray before being stored, so each status keeps its own array.
			var res = new Dictionary<Status, StatusSpeedLimit[]>();
			var statusSpeedLimits = new List<StatusSpeedLimit>();
			// An unsuccessful response yields an empty dictionary rather than an exception.
			if (statusLimitsData.Success)
			{
				foreach (var data in statusLimitsData.Data)
				{
					statusSpeedLimits.Clear();
					var status = new Status()
					{
						Name = data.Status,
						PmsId = data.StatusId,
					};
					foreach (var speed in data.Speeds)
					{
						statusSpeedLimits.Add(new StatusSpeedLimit()
						{
							Label = speed.Label,
							SpeedValue = speed.Speed,
							PmsSpeedId = speed.StatusSpeedId,
							StatusId = status.PmsId
						});
					}
					// Dictionary.Add throws if an equal Status key is already present, so
					// uniqueness depends on how Status compares.
					res.Add(status, statusSpeedLimits.ToArray());
				}
			}
			return res;
		}

		public async Task<IEnumerable<Size>> GetSizes(DateTime lastSyncDateTime)
		{
			var sizesData = await _client.Get<SizeResponse>(AppConfig.UrlGetSizes);
			var sizes = new List<Size>();
			// When Success is false, an empty list is returned; the same pattern holds for
			// mountings, maintenance issues and priorities below.
			if (sizesData.Success)
			{
				foreach (var data in sizesData.Data)
				{
					sizes.Add(new Size()
					{
						Name = data.SizeLabel,
						PmsId = data.SignSizeId
					});
				}
			}
			return sizes;
		}

		public async Task<IEnumerable<Mounting>> GetMountings(DateTime lastSyncDateTime)
		{
			var mountingData = await _client.Get<MountingResponse>(AppConfig.UrlGetMountings);
			var mountings = new List<Mounting>();
			if (mountingData.Success)
			{
				foreach (var data in mountingData.Data)
				{
					mountings.Add(new Mounting()
					{
						Name = data.Label,
						PmsId = data.MountingId
					});
				}
			}
			return mountings;
		}

		public async Task<IEnumerable<MaintenanceIssue>> GetMaintenanceIssues(DateTime lastSyncDateTime)
		{
			var maintenanceIssueData = await _client.Get<MaintenanceIssueResponse>(AppConfig.UrlGetMaintenanceIssues);
			var maintenanceIssues = new List<MaintenanceIssue>();
			if (maintenanceIssueData.Success)
			{
				foreach (var data in maintenanceIssueData.Data)
				{
					maintenanceIssues.Add(new MaintenanceIssue()
					{
						Name = data.Label,
						PmsId = data.MaintenanceIssueId
					});
				}
			}
			return maintenanceIssues;
		}

		public async Task<IEnumerable<MaintenancePriority>> GetMaintenancePriorities(DateTime lastSyncDateTime)
		{
			var maintenancePriorityData = await _client.Get<MaintenancePriorityResponse>(AppConfig.UrlGetMaintenancePriorities);
			var maintenancePriorities = new List<MaintenancePriority>();
			if (maintenancePriorityData.Success)
			{
				foreach (var data in maintenancePriorityData.Data)
				{
					maintenancePriorities.Add(new MaintenancePriority()
					{
						Name = data.Label,
						PmsId = data.MaintenancePriorityId
					});
				}
			}
			return maintenancePriorities;
		}

		public async Task<Tuple<IEnumerable<int>, IEnumerable<Sign>, string>> GetSpeedSigns(string lastSyncDateTimeUtcIso)
		{
			var speedSignsData = await _client.Get<DownloadSignResponse>(string.Format(AppConfig.UrlGetSpeedSigns, lastSyncDateTimeUtcIso));
			// A null response, a Success value that is not true, or missing Data all throw; the
			// server's error message is used when present, otherwise a fixed message.
			if (speedSignsData?.Success != true || speedSignsData.Data == null)
				throw new PmsDownloadSignsException(speedSignsData?.ErrorMessage ?? "Download Signs Failed", null);
			var downloadedSigns = new List<Sign>();
			foreach (var updatedSign in speedSignsData.Data.UpdatedSignsResponseDatas)
			{
				// Signs from the server are marked uploaded and not deleted; coordinates are read
				// in longitude-then-latitude order, with index 0 as longitude and index 1 as
				// latitude, and both created and modified times take the server's last-updated
				// time.
				downloadedSigns.Add(new Sign()
				{
					PmsId = updatedSign.SignId,
					IsUploaded = true,
					IsDeleted = false,
					ModifiedById = 0,
					ModifiedOnUtc = updatedSign.LastUpdatedDateUtc,
					MaximumSpeedId1 = updatedSign.MaxSpeedId1,
					MaximumSpeedId2 = updatedSign.MaxSpeedId2,
					Latitude = updatedSign.Geometry4326.Coordinates[1],
					Longitude = updatedSign.Geometry4326.Coordinates[0],
					PmsStatusId = updatedSign.StatusId,
					PmsSizeId = updatedSign.SignSizeId,
					Description = updatedSign.Description,
					IsRepeater = updatedSign.Repeater,
					Images = updatedSign.AttachmentResponseDatas.Select(x => new SignImage()
					{
						MobileSignAttachmentId = x.MobileSignAttachmentId,
						PmsId = x.AttachmentId,
						PmsThumbnailName = x.FileName,
					}).ToList(),
					IsNonTSMCompliant = updatedSign.NonTsmCompliant,
					MobileSignId = updatedSign.MobileSignId,
					PmsMountingId = updatedSign.SignMountingId,
					PmsMaintenanceIssueId = updatedSign.MaintenanceIssueId,
					PmsMaintenancePriorityId = updatedSign.MaintenancePriorityId,
					RoadWidth = updatedSign.RoadWidth,
					CreatedOnUtc = updatedSign.LastUpdatedDateUtc,

				});
			}
			// The tuple holds, in order, the deleted sign IDs, the mapped signs and the server's
			// last-checked UTC time string, which a caller can pass back as
			// lastSyncDateTimeUtcIso.
			return new Tuple<IEnumerable<int>, IEnumerable<Sign>, string>(speedSignsData.Data.DeletedSignIds, downloadedSigns, speedSignsData.Data.LastCheckedDateTimeUtc);
		}

		#endregion
	}
}
