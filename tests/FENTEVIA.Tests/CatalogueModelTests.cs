/*
 * Tests the models that read the catalogue (DataLayer, FeatureAvailabilityProvider,
 * SopMessageProvider, ContentLanguageProvider and SearchEngineModel) against a small catalogue
 * stored as JSON in a fresh temp folder. The class is its own cache folder provider, so the store
 * reads from that folder. Write serializes a catalogue to the store's file and reloads the store,
 * and the tests use it to change the data under models that already exist. The sample data holds
 * two languages with Hebrew as default, four defects, fix-it steps written out of order and SOP
 * texts per classification and language.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using FantasyNet;
using FENROREX.FENTEVIA.Environments.Stubs;
using FENROREX.FENTEVIA.Model.CacheModel;
using FENROREX.FENTEVIA.Model.DefectDataLayer;
using FENROREX.FENTEVIA.Model.Domain.ContentAvailability;
using FENROREX.FENTEVIA.Model.Domain.Interfaces;
using FENROREX.FENTEVIA.Model.Languages;
using FENROREX.FENTEVIA.Model.SearchEngine;
using FENROREX.FENTEVIA.Model.Sop;
using FENROREX.Toolkit.Rx;
using Newtonsoft.Json;
using Xunit;

namespace FENTEVIA.Tests
{
    /// <summary>
    /// The store is given this instance, so CacheFolderPath decides where the catalogue file lives.
    /// </summary>
    public class CatalogueModelTests : ICacheFolderProvider
    {
        /// <summary>
        /// The two language ids used in every text, step and message of the sample catalogue.
        /// </summary>
        private const int En = 9, He = 13;
        private readonly CatalogueStore _store;

        public CatalogueModelTests()
        {
            // The folder is set and created before the store is built and before Write puts the
            // first file into it.
            CacheFolderPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(CacheFolderPath);
            _store = new CatalogueStore(this);
            Write(MakeCatalogue());
        }

        public string CacheFolderPath { get; }

        /// <summary>
        /// Reload makes the store read the file again. Models created earlier then follow the new
        /// data, as the fix-it and language tests check.
        /// </summary>
        private void Write(Catalogue catalogue)
        {
            File.WriteAllText(_store.GetPath(CatalogueStore.FileName), JsonConvert.SerializeObject(catalogue));
            _store.Reload();
        }

        /// <summary>
        /// Each text carries the tag "glass"; description and number stay null unless given.
        /// </summary>
        private static CatalogueDefectText Text(int lcid, string name, string description = null, string number = null) =>
            new CatalogueDefectText { Lcid = lcid, Name = name, Description = description, DefectNumber = number, Tags = { "glass" } };

        /// <summary>
        /// Defects 1 and 4 share UniId 10 but lie in processes 1 and 2. Only defect 1 has images, a
        /// classification other than 0 and fix-it steps. Defect 2 has only an animation and an
        /// English name.
        /// </summary>
        private static Catalogue MakeCatalogue() => new Catalogue
        {
            Languages = { new CatalogueLanguage { Lcid = En, Name = "English" }, new CatalogueLanguage { Lcid = He, Name = "Hebrew", IsRightToLeftOriented = true, IsDefault = true } },
            Defects =
            {
                new CatalogueDefect
                {
                    Id = 1, UniId = 10, ProcessId = 1, PartIds = { 1, 2 }, Classification = 1,
                    Images = { new CatalogueImage { Name = "a.png", PartId = 1, IsIcon = true }, new CatalogueImage { Name = "b.png", PartId = 2 } },
                    Texts = { Text(En, "Blister", "Air bubble\nin glass", "B-7"), Text(He, "בועה", "בועת אוויר") }
                },
                new CatalogueDefect { Id = 2, UniId = 20, ProcessId = 1, PartIds = { 3 }, Animation = "c.gif", Texts = { Text(En, "Stone blister") } },
                new CatalogueDefect { Id = 3, UniId = 30, ProcessId = 1, PartIds = { 2 }, Texts = { Text(En, "Seed") } },
                new CatalogueDefect { Id = 4, UniId = 10, ProcessId = 2, PartIds = { 1 }, Texts = { Text(En, "Blister") } }
            },
            FixItSteps =
            {
                new CatalogueFixItStep { FixStepId = 5, DefectId = 1, Lcid = En, StepOrder = 2, Text = "Cool the mould" },
                new CatalogueFixItStep { FixStepId = 6, DefectId = 1, Lcid = En, StepOrder = 0, Text = "New solution" },
                new CatalogueFixItStep { FixStepId = 7, DefectId = 1, Lcid = En, StepOrder = 1, Text = "Check the gob" },
                new CatalogueFixItStep { FixStepId = 8, DefectId = 1, Lcid = He, StepOrder = 1, Text = "בדוק" }
            },
            SopMessages =
            {
                new CatalogueSopMessage { Classification = 1, Lcid = En, MessageText = "Stop the line" },
                new CatalogueSopMessage { Classification = 1, Lcid = He, MessageText = "עצור" },
                new CatalogueSopMessage { Classification = 2, Lcid = En, MessageText = "Inform the shift" }
            }
        };

        [Fact]
        public void DefectsOfAProcessThatShareAPartComeInTheRequestedLanguage()
        {
            var data = new DataLayer(_store);
            // Part 2 is the selected part. Defect 1 (parts 1 and 2) and defect 3 (part 2) match;
            // defect 2 (part 3) does not.
            var parts = new[] { 2 };

            // The filter is the one DefectIconSliderViewModel.FillCollection applies.
            var english = data.GetDefects(1, En).Where(d => d.PartIds.Intersect(parts).Any()).ToList();
            var hebrew = data.GetDefects(1, He).Where(d => d.PartIds.Intersect(parts).Any()).ToList();

            // Defect 4 has part 1 only and lies in process 2, so it is absent. Of the matches,
            // only defect 1 has a Hebrew text.
            Assert.Equal(new[] { "Blister", "Seed" }, english.Select(d => d.Name));
            Assert.Equal(new[] { "בועה" }, hebrew.Select(d => d.Name));
            // Each Hebrew result carries the Hebrew lcid, not the English one.
            Assert.All(hebrew, d => Assert.Equal(He, d.Lcid));
        }

        [Fact]
        public void TranslatingKeepsTheDefectAndFallsBackToItWithoutATranslation()
        {
            var data = new DataLayer(_store);
            // GetDefect is an observable; Take(1).Wait() blocks until its first value.
            var blister = data.GetDefect(1, En).Take(1).Wait();

            var translated = data.TranslateDefect(blister, He).Wait();
            // Translation keeps Id and UniId and swaps lcid and texts for the Hebrew ones.
            Assert.Equal((1, 10, He, "בועת אוויר"), (translated.Id, translated.UniId, translated.Lcid, translated.Description));

            var stone = data.GetDefect(2, En).Take(1).Wait();
            // Defect 2 has no Hebrew text, so TranslateDefect hands back the same instance.
            Assert.Same(stone, data.TranslateDefect(stone, He).Wait());
            // A defect missing in a language emits nothing; the 50 ms limit ends the Take so the
            // test does not block.
            Assert.Empty(data.GetDefect(2, He).Take(TimeSpan.FromMilliseconds(50)).ToEnumerable());
        }

        [Fact]
        public void FixItStepsComeInTheirOrderAndFollowAReload()
        {
            // The result is a collection that follows the store, so it changes in place on a
            // reload.
            var steps = new DataLayer(_store).GetFixItSteps(1, En);
            var changes = 0;
            steps.ObserveAnyChange().Subscribe(_ => changes++);

            // Ordered by StepOrder: 6 (0), 7 (1), 5 (2). Step 8 is Hebrew and is left out.
            Assert.Equal(new[] { 6, 7, 5 }, steps.Select(s => s.FixStepId));

            var catalogue = MakeCatalogue();
            catalogue.FixItSteps.RemoveAll(s => s.FixStepId == 7);
            Write(catalogue);

            // One reload raises exactly one change, the Reset from FollowingReactiveCollection.
            Assert.Equal(1, changes);
            Assert.Equal(new[] { "New solution", "Cool the mould" }, steps.Select(s => s.Text));
        }

        [Fact]
        public void AvailabilityFlagsFollowTheData()
        {
            var data = new DataLayer(_store);
            var model = new FeatureAvailabilityProvider(_store).DefectMainPageFeaturesModel;
            // Takes the first value of the defect in the given language and asks the model for its
            // flags.
            IDefectMainPagePermission Flags(int id, int lcid) => model.GetDefectDataAvailability(data.GetDefect(id, lcid).Take(1).Wait());

            var blister = Flags(1, En);
            // Blister has English steps, an English SOP text for classification 1, a description
            // and images, but no animation.
            Assert.Equal(new[] { true, true, true, false, true, false },
                new[] { blister.IsFixitAvailable, blister.IsSopAvailable, blister.IsDescriptionAvailable, blister.IsDetectionAvailable, blister.IsImagesAvailable, blister.IsAnimationAvailable });

            // Classification 0 has no SOP text; the stone has no steps, no texts, no images but an animation.
            var stone = Flags(2, En);
            Assert.Equal(new[] { false, false, false, false, true },
                new[] { stone.IsFixitAvailable, stone.IsSopAvailable, stone.IsDescriptionAvailable, stone.IsImagesAvailable, stone.IsAnimationAvailable });
        }

        [Fact]
        public void IconAndImagesAreTheCacheFilesOfTheSelectedParts()
        {
            var data = new DataLayer(_store);

            // a.png is the icon image on part 1, and the path is the store's path under "images".
            // With part 2 selected there is no icon, since b.png is not marked as one; SomeOrNone
            // gives null then.
            Assert.Equal(_store.GetPath(Path.Combine("images", "a.png")), data.GetIconFile(1, 10, new[] { 1 }).SomeOrNone());
            Assert.Null(data.GetIconFile(1, 10, new[] { 2 }).SomeOrNone());
            Assert.Null(data.GetIconFile(2, 10, new[] { 1 }).SomeOrNone());
            // Parts 2 and 3 are selected: b.png (part 2) is returned, a.png (part 1) is not.
            Assert.Equal(new[] { "b.png" }, data.GetImageFiles(10, 1, new[] { 2, 3 }).Select(Path.GetFileName));
        }

        [Fact]
        public void SopTextPerClassificationAndLanguage()
        {
            var sop = new SopMessageProvider(_store);

            Assert.Equal("עצור", sop.GetSopMessage(1, He).Take(1).Wait().MessageText);
            Assert.Equal("Inform the shift", sop.GetSopMessage(2, En).Take(1).Wait().MessageText);
            // Classification 2 has no Hebrew text, so nothing arrives within 50 ms.
            Assert.Empty(sop.GetSopMessage(2, He).Take(TimeSpan.FromMilliseconds(50)).ToEnumerable());
        }

        [Fact]
        public void CurrentContentLanguageIsTheDefaultOrTheFirstAfterEachReload()
        {
            var languages = new ContentLanguageProvider(_store);
            // Hebrew is marked default, so it is current although English is listed first.
            Assert.Equal(He, languages.CurrentContentLanguage.Value.Lcid);

            var catalogue = MakeCatalogue();
            // With no default left, the reload makes the first listed language, English, current.
            catalogue.Languages[1].IsDefault = false;
            Write(catalogue);
            Assert.Equal(En, languages.CurrentContentLanguage.Value.Lcid);
            Assert.Same(languages.CurrentContentLanguage.Value, languages.GetDefaultLanguage());
        }

        [Fact]
        public void SearchMarksTheMatchingPartsAndOrdersByScore()
        {
            var search = new SearchEngineModel(_store);
            // One searchable per defect text: five in all, with defect 1 appearing once in English
            // and once in Hebrew.
            var blister = search.Searchables.Value.Single(e => e.Defect.Id == 1 && e.Defect.Lcid == En);
            var updates = 0;
            blister.FieldUpdated.Subscribe(_ => updates++);
            var oldName = blister.StandardName;

            // Matching ignores case: "BLIST" matches the "Blist" at the start of "Blister".
            search.PerformSearch("BLIST");

            // Only matching entries remain: the two English "Blister" texts, then "Stone blister".
            Assert.Equal(new[] { "Blister", "Blister", "Stone blister" }, search.Searchables.Value.Select(e => e.Defect.Name));
            // The name is split into parts, and only the matched part has IsScored set.
            Assert.Equal(new[] { ("Blist", true), ("er", false) }, blister.StandardName.Select(p => (p.Value, p.IsScored)));
            Assert.NotSame(oldName, blister.StandardName);
            // A new StandardName object is set, and FieldUpdated fires once for that search.
            Assert.Equal(1, updates);

            // More of "Stone blister" matches than of "Blister", so the score puts it before the name.
            search.PerformSearch("stone bl");
            Assert.Equal(new[] { "Stone blister", "Blister", "Blister" }, search.Searchables.Value.Select(e => e.Defect.Name));
        }

        [Fact]
        public void EmptyQueryListsAllAndFiltersNarrowTheList()
        {
            var search = new SearchEngineModel(_store);
            search.PerformSearch("seed");
            // A whitespace-only query counts as empty: all five entries return, with no part
            // scored.
            search.PerformSearch("  ");
            Assert.Equal(5, search.Searchables.Value.Count);
            Assert.All(search.Searchables.Value, e => Assert.All(e.StandardName, p => Assert.False(p.IsScored)));

            search.SetLanguageFilter(He);
            Assert.Equal(new[] { "בועה" }, search.Searchables.Value.Select(e => e.Defect.Name));

            // -1 clears the language filter. Parts 2 and 3 keep defects 1 (both languages), 2 and
            // 3; defect 4 has part 1 only.
            search.SetLanguageFilter(-1);
            search.SetPartFilter(new[] { 2, 3 });
            Assert.Equal(new[] { "Blister", "Seed", "Stone blister", "בועה" }, search.Searchables.Value.Select(e => e.Defect.Name));
        }
    }
}
