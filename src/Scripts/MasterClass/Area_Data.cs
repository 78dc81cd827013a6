/*
 * Two string-keyed tables: stage ids to strings, and ids to Area entries.
 */
using System.Collections.Generic;
namespace MasterClass {
public  class Area_Data {
public Dictionary<string, string> area_of_stage     ;//ExploreStage特別活動次元
public Dictionary<string, Area> area     ;//ExploreStage特別活動次元
}
}
