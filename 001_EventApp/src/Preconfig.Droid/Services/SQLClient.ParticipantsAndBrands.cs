/*
 * Reads and writes the local SQLite tables for Utility rows, participants and their interests, and
 * brands and their options, all through the shared connection conn. Every method holds a lock on
 * conn for its whole body, so a multi-step sequence such as read, modify and write is not
 * interleaved with other calls made through this object. Each update method first fetches the
 * stored row by key, copies the incoming values onto it and calls Update, returning the number of
 * rows changed, or 0 when no row matched. Deleting a participant or a brand leaves their
 * ParticipantInterest or BrandOptions rows in place; the separate delete methods remove those.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using EventApp.Models;
using SQLite;

namespace EventApp {
    public partial class SQLClient {

        #region Programs-Utility class

        /// <summary>
        /// Returns every Utility row except the one whose utilityId is 1; sqlite-net turns the
        /// Where lambda into SQL, so the filtering runs in SQLite.
        /// </summary>
        public List<Utility> GetAllUtilityEvents() {
            lock (conn) {
                return conn.Table<Utility>().Where(c => c.utilityId != 1).ToList();
            }
        }

        /// <summary>
        /// Removes all Utility rows, including the utilityId 1 row that GetAllUtilityEvents leaves
        /// out.
        /// </summary>
        public void DeleteAllUtility() {
            lock (conn) {
                conn.Query<Utility>("Delete from Utility");
            }
        }

        #endregion

        #region Participant Methods
        /// <summary>
        /// Adds one row and returns sqlite-net's count of inserted rows.
        /// </summary>
        public int SaveParticipants(Participants participant) {
            lock (conn) {

                return conn.Insert(participant);
            }
        }

        /// <summary>
        /// InsertAll adds the whole list inside one transaction by default and returns how many
        /// rows were inserted.
        /// </summary>
        public int InsertBatchParticipants(List<Participants> participants) {
            lock (conn) {
                return conn.InsertAll(participants);
            }
        }

        /// <summary>
        /// Removes the Participants rows with this ParticipantId in every event; the participant's
        /// interest rows stay until deleteParticipantInterest is called.
        /// </summary>
        public void deleteParticipants(int ParticipantId) {
            lock (conn) {
                var participantList = conn.Query<Programs>("Delete from Participants where ParticipantId=" + ParticipantId);

            }

        }

        /// <summary>
        /// Takes the first Utility row for the event when several exist, stamps ParticipantDatetime
        /// on it and returns 1 from Update, or 0 when the event has no Utility row.
        /// </summary>
        public int UpdateParticipantDatetime(int id, DateTime time) {
            lock (conn) {
                List<Utility> result = conn.Table<Utility>().Where(c => c.eventId == id).ToList();
                if (result != null && result.Count > 0) {
                    var item = result[0];
                    item.ParticipantDatetime = time;
                    return conn.Update(item);
                } else {
                    return 0;
                }
            }
        }

        /// <summary>
        /// UpdateAll matches each row by its primary key and returns the total count of rows
        /// changed.
        /// </summary>
        public int UpdateBatchParticipants(List<Participants> participants) {
            lock (conn) {
                return conn.UpdateAll(participants);
            }
        }

        /// <summary>
        /// Matches on the ParticipantId and eventId pair, because the same participant can be
        /// stored under several events. Because eventId is copied from p, the row moves when the
        /// two differ: with p.eventId 7 and eventId 5, the row found under event 5 is rewritten
        /// into event 7. Fields that are not copied keep their stored values, so Update writes
        /// through the stored row's own key.
        /// </summary>
        public int UpdateParticipant(Participants p, int eventId) {
            lock (conn) {
                List<Participants> result = conn.Table<Participants>().Where(v => v.ParticipantId == p.ParticipantId && v.eventId == eventId).ToList();
                if (result != null && result.Count > 0) {
                    var item = result[0];
                    item.eventId = p.eventId;
                    item.ParticipantId = p.ParticipantId;
                    item.ModifiedUtc = p.ModifiedUtc;
                    item.Company = p.Company;
                    item.LastName = p.LastName;
                    item.FirstName = p.FirstName;
                    item.PhotoUrl = p.PhotoUrl;
                    item.IconUrl = p.IconUrl;
                    item.Phone = p.Phone;
                    item.Email = p.Email;
                    item.TwitterHandle = p.TwitterHandle;
                    item.FacebookProfileId = p.FacebookProfileId;
                    item.LinkedInPublicProfileUrl = p.LinkedInPublicProfileUrl;
                    item.Notes = p.Notes;
                    item.Title = p.Title;
                    item.Instagram = p.Instagram;
                    item.Website = p.Website;
                    item.IsFavorite = p.IsFavorite;
                    item.Note = p.Note;
                    return conn.Update(item);
                } else {

                    return 0;

                }


            }
        }

        /// <summary>
        /// Sorts case-insensitively by FirstName and then LastName. With onlyFavorites, any nonzero
        /// IsFavorite counts as a favorite.
        /// </summary>
        public List<Participants> GetParticipants(int eventId, bool onlyFavorites = false) {
            lock (conn) {
                if (onlyFavorites) {
                    return conn.Query<Participants>("SELECT * FROM Participants where eventId =" + eventId + " AND IsFavorite != 0 ORDER By FirstName COLLATE NOCASE, LastName COLLATE NOCASE;");
                } else {
                    return conn.Query<Participants>("SELECT * FROM Participants where eventId =" + eventId + " ORDER By FirstName COLLATE NOCASE, LastName COLLATE NOCASE;");
                }
            }
        }

        /// <summary>
        /// Checks to see whether the <see cref="Participants.eventId"/> contains any <see cref="Participants"/> /// </summary>
        public bool ContainsParticipants(int eventId) {
            // ExecuteScalar reads the Id of one matching row and yields 0 when there is none, so
            // the method returns true only when a row exists and its Id is above zero.
            lock (conn) {
                if (conn.ExecuteScalar<int>(string.Format("Select Id from Participants where eventId = {0} LIMIT 1", eventId)) > 0)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// The prefix is bound as a parameter with % appended, which makes LIKE match names that
        /// start with it. SQLite's LIKE ignores ASCII case, so "a" matches both "Anna" and "alex",
        /// and an empty string matches every name.
        /// </summary>
        public List<Participants> GetParticipantsByChar(string character, int eventId) {
            lock (conn) {
                return conn.Query<Participants>("SELECT * FROM Participants where FirstName Like ? AND eventId = " + eventId + " ORDER BY FirstName COLLATE NOCASE, LastName COLLATE NOCASE;", character + "%");
            }
        }

        /// <summary>
        /// Returns only the ParticipantIds, as strings, in the same name order that GetParticipants
        /// uses.
        /// </summary>
        public List<string> GetParticipantListForSlide(int eventId) {
            lock (conn) {
                return conn.Query<Participants>("SELECT * FROM Participants where eventId =" + eventId + " ORDER By FirstName COLLATE NOCASE,LastName COLLATE NOCASE;").Select(Participant => Participant.ParticipantId.ToString()).ToList();
            }
        }

        /// <summary>
        /// Returns the first row for the pair, or null when none exists.
        /// </summary>
        public Participants GetItemFromParticipantList(int ParticipantId, int eventId) {
            lock (conn) {
                List<Participants> result = conn.Table<Participants>().Where(c => c.ParticipantId == ParticipantId && c.eventId == eventId).ToList();
                return result.Count > 0 ? result[0] : null;
            }
        }

        public int SaveParticipantInterest(ParticipantInterest participantInterest) {
            lock (conn) {
                return conn.Insert(participantInterest);
            }
        }

        /// <summary>
        /// Removes this participant's interests in every event, not just one event.
        /// </summary>
        public void deleteParticipantInterest(int participantId) {
            lock (conn) {
                var participantList = conn.Query<ParticipantInterest>("Delete from ParticipantInterest where participantId=" + participantId);
            }
        }

        /// <summary>
        /// Limits the interests to a single event, because the same participantId can have rows
        /// under several events.
        /// </summary>
        public List<ParticipantInterest> GetParticipantIntrest(int participantId, int eventId) {
            lock (conn) {
                return conn.Table<ParticipantInterest>().Where(c => c.participantId == participantId && c.EventId == eventId).ToList();
            }
        }

        /// <summary>
        /// Expects interests as a comma-separated list of titles, each already wrapped in single
        /// quotes, such as "'Art','Rock'"; that text is placed inside the SQL IN list.
        /// </summary>
        public List<ParticipantBaseClass> GetParticipantsByInterests(int eventId, string interests) {
            lock (conn) {
                string[] values = interests.Split(',');
                // if an interest contains a ' character, replace it with '' in order to query sqlite correctly
                StringBuilder stringBuilder = new StringBuilder();
                // Takes each entry without its first and last character and doubles any quote
                // inside it. For example, "'Rock 'n' Roll'" becomes "'Rock ''n'' Roll'". An entry
                // shorter than two characters makes Substring throw.
                for (int i = 0; i < values.Length; i++) {
                    if (values[i].Substring(1, values[i].Length - 2).Contains(@"'")) {
                        values[i] = "'" + values[i].Substring(1, values[i].Length - 2).Replace("'", "''") + "'";
                    }
                }

                var valueList = values.ToList();
                // Joins the escaped entries back together with commas, appending a comma after
                // each entry whose text differs from the last entry's.
                var lastValue = valueList.Last();
                foreach (var value in valueList) {
                    // if this is not the last value then append the string with a comma if its not the last iteration
                    stringBuilder.Append(value);
                    if (value != lastValue) {
                        stringBuilder.Append(",");
                    }
                }

                // save the new filter values into the interests var;
                interests = stringBuilder.ToString();

                // DISTINCT keeps a participant who matches several of the titles from appearing
                // more than once. The rows are mapped onto ParticipantBaseClass, not Participants.
                string qryStringInterests = "Select distinct p.* from Participants as p inner join ParticipantInterest as pi on p.ParticipantId = pi.participantId where pi.title in (" + interests + ") and p.eventId =" + eventId;
                return conn.Query<ParticipantBaseClass>(qryStringInterests);
            }
        }

        /// <summary>
        /// Builds and escapes the interest list the same way as GetParticipantsByInterests, but
        /// maps the result rows to the full Participants type.
        /// </summary>
        public List<Participants> GetParticipantsByInterests1(int eventId, string interests) {
            lock (conn) {
                string[] values = interests.Split(',');
                // if an interest contains a ' character, replace it with '' in order to query sqlite correctly
                StringBuilder stringBuilder = new StringBuilder();
                for (int i = 0; i < values.Length; i++) {
                    if (values[i].Substring(1, values[i].Length - 2).Contains(@"'")) {
                        values[i] = "'" + values[i].Substring(1, values[i].Length - 2).Replace("'", "''") + "'";
                    }
                }

                var valueList = values.ToList();
                var lastValue = valueList.Last();
                foreach (var value in valueList) {
                    // if this is not the last value then append the string with a comma if its not the last iteration
                    stringBuilder.Append(value);
                    if (value != lastValue) {
                        stringBuilder.Append(",");
                    }
                }

                // save the new filter values into the interests var;
                interests = stringBuilder.ToString();
                string qryStringInterests = "Select distinct p.* from Participants as p inner join ParticipantInterest as pi on p.ParticipantId = pi.participantId where pi.title in (" + interests + ") and p.eventId =" + eventId;
                return conn.Query<Participants>(qryStringInterests);
            }
        }

        /// <summary>
        /// Replaces the stored row that has the same primary key, or inserts the participant when
        /// no such row exists.
        /// </summary>
        public int InsertOrReplaceParticipants(Participants participant) {
            lock (conn) {
                return conn.InsertOrReplace(participant);
            }
        }

        #endregion

        #region Brands
        /// <summary>
        /// Returns all brands in ascending SortOrder.
        /// </summary>
        public List<Brand> GetBrandList() {
            lock (conn) {
                return conn.Table<Brand>().OrderBy(c => c.SortOrder).ToList();
            }
        }

        /// <summary>
        /// Returns the first brand with this id in SortOrder, or null when there is none.
        /// </summary>
        public Brand GetItemFromBrandList(int brandId) {
            lock (conn) {
                List<Brand> result = conn.Table<Brand>().Where(c => c.brandId == brandId).OrderBy(c => c.SortOrder).ToList();
                return result.Count > 0 ? result[0] : null;
            }
        }

        public int SaveBrand(Brand brand) {
            lock (conn) {
                return conn.Insert(brand);
            }
        }

        public int SaveBrandOption(BrandOptions brandOption) {
            lock (conn) {
                return conn.Insert(brandOption);
            }
        }

        /// <summary>
        /// Matches on brandId alone. TextAnswer is not copied, so an answer saved by
        /// IsTextAnswerBrand survives a refresh of the brand's other fields.
        /// </summary>
        public int UpdateBrand(Brand b1) {
            lock (conn) {

                List<Brand> result = conn.Table<Brand>().Where(v1 => v1.brandId == b1.brandId).ToList();
                if (result != null && result.Count > 0) {
                    var item = result[0];
                    item.brandId = b1.brandId;
                    item.Title = b1.Title;
                    item.Description = b1.Description;
                    item.BrandTypeItemId = b1.BrandTypeItemId;
                    item.ContentUrl = b1.ContentUrl;
                    item.EnableToSelectMultipleOptions = b1.EnableToSelectMultipleOptions;
                    item.EnableResponseAnonymously = b1.EnableResponseAnonymously;
                    item.EnableResultToShowInApp = b1.EnableResultToShowInApp;
                    item.IsSentPublish = b1.IsSentPublish;
                    item.SortOrder = b1.SortOrder;
                    item.BrandTypeName = b1.BrandTypeName;
                    return conn.Update(item);
                } else {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Removes the options of a single brand; deleteBrand does not remove them itself.
        /// </summary>
        public void deleteBrandOption(int brandId) {
            lock (conn) {
                var participantList = conn.Query<BrandOptions>("Delete from BrandOptions where brandId=" + brandId);
            }
        }

        public void deleteBrand(int brandId) {
            lock (conn) {
                var participantList = conn.Query<Brand>("Delete from Brand where brandId=" + brandId);

            }
        }

        public List<BrandOptions> GetBrandOptionItem(int brandId) {
            lock (conn) {
                return conn.Table<BrandOptions>().Where(c => c.brandId == brandId).ToList();
            }
        }

        /// <summary>
        /// Clears the entire Brand table, with no filter by event or id.
        /// </summary>
        public void deleteAllBrand() {
            lock (conn) {
                conn.DeleteAll<Brand>();
            }

        }

        /// <summary>
        /// Clears every brand's options, whatever brand they belong to.
        /// </summary>
        public void deleteAllBrandOption() {
            lock (conn) {
                conn.DeleteAll<BrandOptions>();
            }

        }

        /// <summary>
        /// Keeps a single selection: it sets IsSelected to 0 on every option of the brand, one
        /// Update per row, and then sets the chosen option to 1. For example, with options 3, 4 and
        /// 5 where 4 is selected, calling with 5 leaves 4 at 0 and 5 at 1. BrandItemId must belong
        /// to the brand; otherwise indexing the empty result throws after every option has already
        /// been cleared.
        /// </summary>
        public int IsSelectedSingleBrandOption(int BrandId, int BrandItemId) {
            lock (conn) {

                List<BrandOptions> result = conn.Table<BrandOptions>().Where(c => c.brandId == BrandId).ToList();
                if (result != null && result.Count > 0) {
                    foreach (var item in result) {
                        item.IsSelected = 0;
                        conn.Update(item);

                    }
                    // Reads the chosen option again after the loop, so the row given the value 1
                    // is the stored copy that was just cleared.
                    var item1 = conn.Table<BrandOptions>().Where(c => c.brandId == BrandId && c.subBrandId == BrandItemId).ToList()[0];
                    item1.IsSelected = 1;
                    return conn.Update(item1);
                } else {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Changes only the one option, so other selections of the brand stay as they are;
        /// IsSelected is stored exactly as passed. Returns 0 when the option is not found.
        /// </summary>
        public int IsSelectedMultipleBrandOption(int BrandId, int BrandItemId, int IsSelected) {
            lock (conn) {
                List<BrandOptions> result = conn.Table<BrandOptions>().Where(c => c.brandId == BrandId && c.subBrandId == BrandItemId).ToList();
                if (result != null && result.Count > 0) {
                    var item = result[0];
                    item.IsSelected = IsSelected;
                    return conn.Update(item);
                } else {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Stores the free-text answer on the first Brand row with this id, and returns 0 when no
        /// such brand exists.
        /// </summary>
        public int IsTextAnswerBrand(int BrandId, string AnswerText) {
            lock (conn) {
                List<Brand> result = conn.Table<Brand>().Where(c => c.brandId == BrandId).ToList();
                if (result != null && result.Count > 0) {
                    var item = result[0];
                    item.TextAnswer = AnswerText;
                    return conn.Update(item);
                } else {
                    return 0;
                }
            }
        }
        #endregion
    }
}
