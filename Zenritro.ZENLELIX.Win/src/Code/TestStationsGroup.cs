/*
 * Holds a list of test stations that is read and written as XML, and keeps station Ids from
 * repeating. HaveUniqueIds reports duplicates, NormalizeTestStations drops them, and
 * IsCorrectTestStationId checks one Id against the other rows before it is accepted. Ids are
 * compared exactly and are case-sensitive. A station whose Id is null is never counted as a
 * duplicate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Zenritro.ZENLELIX.Win.Code
{
    [XmlRoot("TestStations")]
    public class TestStationsGroup
    {
        private List<TestStation> _testStations;

        /// <summary>
        /// With XmlElement on a list, each station is written as its own TestStation element
        /// directly under the TestStations root, with no wrapping list element.
        /// </summary>
        [XmlElement("TestStation")]
        public List<TestStation> TestStations
        {
            get { return _testStations; }
            set { _testStations = value; }
        }

        /// <summary>
        /// XmlIgnore keeps this computed value out of the XML.
        /// </summary>
        [XmlIgnore]
        public bool HaveUniqueIds
        {
            get
            {
                // With no list, or fewer than two stations, there is nothing that could repeat.
                if (this.TestStations == null || this.TestStations.Count < 2)
                {
                    return true;
                }

                // Uses the dictionary's default ordinal comparer, so "A1" and "a1" count as
                // different Ids.
                Dictionary<string, bool> knownIds = new Dictionary<string, bool>();

                foreach (TestStation currentTestStation in this.TestStations)
                {
                    if (currentTestStation.Id == null)
                    {
                        return true;
                    }

                    if (knownIds.ContainsKey(currentTestStation.Id))
                    {
                        return false;
                    }

                    knownIds.Add(currentTestStation.Id, true);
                }

                return true;
            }
        }

        public TestStationsGroup()
        {
            this.TestStations = new List<TestStation>();
        }

        public TestStationsGroup(List<TestStation> testStations)
        {
            this.TestStations = testStations;
        }

        /// <summary>
        /// Looks for duplicate names in existing TestStation list and removes duplicates
        /// </summary>
        public void NormalizeTestStations()
        {
            // if there's only one item or none don't do anything
            if (TestStations == null || TestStations.Count < 2)
            {
                return;
            }

            Dictionary<string, bool> knownIds = new Dictionary<string, bool>();
            List<TestStation> normalizedList = new List<TestStation>();

            // Keeps every station with a null Id and only the first station of each Id, in the
            // original order. For example, Ids A, null, A, B, null become A, null, B, null.
            foreach (TestStation currentTestStation in this.TestStations)
            {
                if (currentTestStation.Id == null)
                {
                    normalizedList.Add(currentTestStation);
                }
                else if (!knownIds.ContainsKey(currentTestStation.Id))
                {
                    normalizedList.Add(currentTestStation);
                    knownIds.Add(currentTestStation.Id, true);
                }
            }

            // The property gets a new list. Anyone still holding the old list sees it unchanged.
            this.TestStations = normalizedList;
        }

        /// <summary>
        /// Returns true if test station Id doesn't conflict with the current test stations
        /// </summary>
        public bool IsCorrectTestStationId(string testStationId, int rowIndex)
        {
            // rowIndex is skipped so that the row being edited does not clash with itself. For
            // example, with Ids [A, B], checking "A" at rowIndex 0 gives true and at rowIndex 1
            // gives false. A rowIndex outside the list checks the Id against every row.
            for (int i = 0; i < this.TestStations.Count; i++)
            {
                if (i != rowIndex && this.TestStations[i].Id != null && this.TestStations[i].Id == testStationId)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
