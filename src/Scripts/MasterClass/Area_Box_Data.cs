/*
 * One area reward box: a drop id and its condition, both plain strings.
 */
using System; using System.Collections.Generic; namespace MasterClass {
public  class Area_Box_Data {
public  string drop_id     ;//drop_id
public  string conditions     ;//獲取條件
}
}
