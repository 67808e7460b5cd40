// Stand-in for the EvroRa app's server: the member's receipt folder (list, save, delete,
// categories). The images themselves are served by WebPages (/portal/secureReceiptImageMobile).
using System.Net;
using Newtonsoft.Json.Linq;
using static EvroRa.Server.Call;

namespace EvroRa.Server;

public static class Receipts
{
    public static void Register(Api a)
    {
        a.On("receipts/list", List);
        a.On("receipts/save", Save);
        a.On("receipts/delete", Delete);
        a.On("receipts/categories", c =>
        {
            var list = c.S.Data.ReceiptCategories.Select(x => new { Id = x.Id.ToString(), x.Name }).ToList();
            return Ok(new { payload = list });
        });
    }

    /// <summary>The address of a receipt's bytes, as the app builds it (thumbnail=false for the full image).</summary>
    public static string ImageUrl(string baseUrl, Receipt r, Session s, Job j, bool thumbnail) =>
        $"{baseUrl}/portal/secureReceiptImageMobile?id={r.Id}&sessionId={s.Id}&jobId={j.EmployeeId}&thumbnail={(thumbnail ? "true" : "false")}"
        + (r.FileType == 1 ? "&format=pdf" : "");

    static object Dto(Call c, Receipt r)
    {
        var category = c.S.Data.ReceiptCategories.FirstOrDefault(x => x.Id == r.ServiceId);
        return new
        {
            r.Id,
            UploadDate = new DateTimeOffset(r.Uploaded),
            FileSource = ImageUrl(c.BaseUrl, r, c.Session, c.Job, true),
            r.FileName,
            r.Claims,
            Service = category == null ? null : new { category.Id, category.Name },
            r.FileType,
            IsSelected = false,
        };
    }

    /// <summary>
    /// {CurrentPage (0-based), PageSize, SearchCriteria, SortType} ⇒ {TotalResults, HaveMore, Data}: the receipts
    /// whose label holds the text, by SortType (1 A-Z, 3 category, 4 attached to a claim first; else newest first).
    /// </summary>
    static object List(Call c)
    {
        var size = c.Int("PageSize", 20) is > 0 and var s ? s : 20;
        var page = Math.Max(0, c.Int("CurrentPage"));
        var text = c.Str("SearchCriteria")?.Trim() ?? "";
        var found = c.Member.Receipts.Where(r => r.FileName?.Contains(text, StringComparison.OrdinalIgnoreCase) == true).OrderByDescending(r => r.Uploaded);
        var all = (c.Int("SortType") switch
        {
            1 => found.OrderBy(r => r.FileName, StringComparer.OrdinalIgnoreCase),
            3 => found.OrderBy(r => c.S.Data.ReceiptCategories.FirstOrDefault(x => x.Id == r.ServiceId)?.Name ?? ""),
            4 => found.OrderBy(r => r.Claims == null),
            _ => found,
        }).ToList();
        return Ok(new { payload = new
        {
            TotalResults = all.Count,
            HaveMore = (page + 1) * size < all.Count,
            Data = all.Skip(page * size).Take(size).Select(r => Dto(c, r)),
        } });
    }

    /// <summary>A ReceiptDataDto: updates the receipt with that Id, or adds one (bytes as base64 in "bytes"/"FileBytes"/"Content").</summary>
    static object Save(Call c)
    {
        var body = c.Obj("receipt") ?? c.Body;
        var r = c.Member.Receipts.FirstOrDefault(x => x.Id == Str(body, "Id"));
        if (r == null)
        {
            var text = new[] { "bytes", "FileBytes", "Content", "Data" }.Select(k => Str(body, k)).FirstOrDefault(s => !string.IsNullOrEmpty(s));
            byte[] bytes = null;
            try { if (text != null) bytes = Convert.FromBase64String(text); }
            catch (FormatException) { throw Error("R002", "The file is not valid base64."); }
            r = new Receipt { Id = c.S.NewId("R-"), Uploaded = DateTime.Now, FileName = "Receipt", FileType = bytes != null && Blobs.IsPdf(bytes) ? 1 : Int(body, "FileType") };
            r.Data = bytes == null ? null : Convert.ToBase64String(bytes);
            c.Member.Receipts.Add(r);
        }
        if (WebUtility.HtmlDecode(Str(body, "FileName"))?.Trim() is { Length: > 0 } name) r.FileName = name;
        if (Get(body, "Service") is JObject service) r.ServiceId = Int(service, "Id", r.ServiceId);
        if (Get(body, "Claims") is JArray claims) r.Claims = claims.Count == 0 ? null : claims.Select(x => x.ToString()).ToList();
        return Ok(Dto(c, r));
    }

    static object Delete(Call c)
    {
        var r = c.Member.Receipts.FirstOrDefault(x => x.Id == c.Str("id")) ?? throw Error("R001", "The receipt was not found.");
        c.Member.Receipts.Remove(r);
        return Ok(new { payload = true });
    }
}
