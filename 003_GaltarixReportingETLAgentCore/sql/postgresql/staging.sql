-- Staging database of the ETL agent, for PostgreSQL (the agent reaches it through its Oracle
-- provider and the Oracle.DataAccess stand-in). setup.sh loads it into schema staging of etl_staging.
-- Columns follow the message classes' ColumnAttributes: flags smallint, strings varchar(n).
-- kc_batch_action, status_kc_doc and batch_edit get their keys from the agent (max + 1); the other
-- keys come from <table>_seq, named by the agent's inserts or filled in where an insert leaves them out.

create sequence batch_field_seq;
create sequence folder_seq;
create sequence status_kc_doc_field_seq;
create sequence status_kc_doc_page_seq;
create sequence change_details_batch_act_seq;
create sequence change_details_folder_act_seq;
create sequence change_details_doc_act_seq;
create sequence change_details_page_act_seq;
create sequence change_details_field_act_seq;
create sequence change_details_general_act_seq;
create sequence admin_action_seq;
create sequence workstation_seq;

create table kc_batch_action (
    kc_batch_action_key integer primary key,
    kc_batch_action_id varchar(255),
    etl_job_key integer,
    session_product_id integer,
    session_machine_name varchar(255),
    session_event_type integer,
    session_module varchar(255),
    session_module_id varchar(255),
    session_kc_user varchar(255),
    session_kc_user_fullname varchar(255),
    session_user_type integer,
    session_station_id varchar(255),
    session_batch_name varchar(255),
    session_batch_descr varchar(1024),
    session_batch_priority integer,
    session_end_datetime timestamp,
    session_kc_batch_id varchar(255),
    session_batch_class varchar(255),
    session_batch_class_descr varchar(1024),
    session_site_name varchar(255),
    session_site_id integer,
    ch_sum_ch_form_types_num integer,
    ch_sum_docs_created_num integer,
    ch_sum_docs_deleted_num integer,
    ch_sum_docs_completed_num integer,
    ch_sum_pages_deleted_num integer,
    ch_sum_pages_replaced_num integer,
    ch_sum_pages_scanned_total_num integer,
    ch_tsf_docs_unclassfied_num integer,
    ch_tsf_batch_rule_fail_num integer,
    ch_tsf_batch_problems_num integer,
    ch_tsf_folder_rule_fail_num integer,
    ch_tsf_folder_problems_num integer,
    ch_tsf_doc_rule_fail_num integer,
    ch_tsf_doc_problems_num integer,
    ch_tsf_folders_merged_num integer,
    ch_tsf_folders_split_num integer,
    ch_tsf_folders_created_num integer,
    ch_tsf_folders_deleted_num integer,
    ch_tsf_sep_correct_split_num integer,
    ch_tsf_sep_wrong_split_num integer,
    ch_tsf_sep_missing_split_num integer,
    ch_tsf_conf_classes_ch_num integer,
    ch_tsf_sugg_classes_ch_num integer,
    ch_tsf_sugg_classes_ac_num integer,
    perf_sum_session_dur_sec integer,
    perf_tsf_time_class_sep_ms integer,
    session_start_time timestamp,
    perf_sum_key_strokes_num integer,
    status_batch_creation_time timestamp,
    status_batch_creation_user varchar(255),
    status_batch_creation_station varchar(255),
    status_batch_state integer,
    status_loose_pages_num integer,
    status_documents_num integer,
    status_pages_num integer,
    status_next_module varchar(255),
    status_next_module_id varchar(255),
    s_type_is_recognition smallint,
    s_type_is_validation smallint,
    s_type_is_classification smallint,
    s_type_is_correction smallint,
    s_type_is_docreview smallint,
    s_type_is_attended smallint,
    pages_added_num integer,
    docs_added_num integer,
    ta_job_id varchar(255),
    ta_node_id smallint,
    ta_embedded_process_count smallint,
    ta_classif_group_name varchar(255),
    ta_classif_group_version varchar(255),
    ta_classif_group_id varchar(255),
    ta_classif_group_cat_name varchar(255),
    ta_classif_group_cat_id varchar(255),
    etl_job_status integer default 0
);

create table batch_field (
    batch_field_key integer primary key default nextval('batch_field_seq'),
    kc_batch_action_key integer,
    parent_alt_key varchar(255),
    field_name varchar(255),
    field_value varchar(1024)
);

create table folder (
    folder_key integer primary key default nextval('folder_seq'),
    kc_batch_action_key integer,
    parent_alt_key varchar(255),
    folder_id varchar(255),
    folder_name varchar(255)
);

create table status_kc_doc (
    status_kc_doc_key integer primary key,
    status_kc_doc_id varchar(255),
    parent_alt_key varchar(255),
    kc_batch_action_key integer,
    kc_doc_id varchar(255),
    class_tsf_group_value varchar(255),
    class_tsf_class varchar(255),
    class_doc_class varchar(255),
    class_form_type varchar(255),
    class_tsf_is_conf_class smallint,
    class_tsf_conf_perc integer,
    is_exported_completely smallint,
    is_completed smallint,
    fields_num integer,
    pages_num integer,
    tsf_key_strokes_num integer,
    tsf_time_ocr_ms integer,
    tsf_time_extr_ms integer,
    tsf_time_spent_ms integer,
    tsf_time_class_ms integer,
    original_doc_id varchar(255),
    ta_document_group_name varchar(255),
    ta_document_group_version varchar(255),
    ta_document_group_cat_name varchar(255),
    ta_document_group_cat_id varchar(255),
    ta_document_group_id varchar(255),
    ta_document_type_id varchar(255)
);

create table status_kc_doc_field (
    status_kc_doc_field_key integer primary key default nextval('status_kc_doc_field_seq'),
    status_kc_doc_key integer,
    parent_alt_key varchar(255),
    field_name varchar(255),
    field_column_name varchar(255),
    field_value varchar(1024),
    row_num integer,
    recog_conf_perc integer,
    conf_char_num integer,
    tsf_corr_conf_char_num integer,
    tsf_corr_inconf_char_num integer,
    tsf_incorr_conf_char_num integer,
    tsf_incorr_inconf_char_num integer,
    tsf_is_orig_valid smallint,
    tsf_is_changed smallint,
    key_strokes_num integer,
    is_deleted integer
);

create table status_kc_doc_page (
    status_kc_doc_page_key integer primary key default nextval('status_kc_doc_page_seq'),
    status_kc_doc_key integer,
    parent_alt_key varchar(255),
    page_id varchar(255),
    original_page_id varchar(255)
);

create table batch_edit (
    batch_edit_key integer primary key,
    batch_edit_id varchar(255),
    etl_job_status integer default 0,
    etl_job_key integer,
    session_product_id integer,
    session_machine_name varchar(255),
    session_module varchar(255),
    session_module_id varchar(255),
    session_kc_user varchar(255),
    session_kc_user_fullname varchar(255),
    session_user_type integer,
    session_station_id varchar(255),
    session_batch_name varchar(255),
    session_batch_descr varchar(1024),
    session_batch_priority integer,
    session_kc_batch_id varchar(255),
    session_batch_class varchar(255),
    session_batch_class_descr varchar(1024),
    session_site_name varchar(255),
    session_site_id integer,
    action_datetime timestamp
);

create table change_details_batch_act (
    change_details_batch_act_key integer primary key default nextval('change_details_batch_act_seq'),
    batch_edit_key integer,
    parent_alt_key varchar(255),
    action_type integer,
    is_interactive smallint,
    action_datetime timestamp,
    sequence_num integer,
    comments varchar(1024)
);

create table change_details_folder_act (
    change_details_folder_act_key integer primary key default nextval('change_details_folder_act_seq'),
    batch_edit_key integer,
    parent_alt_key varchar(255),
    folder_id varchar(255),
    action_type integer,
    is_interactive smallint,
    action_datetime timestamp,
    sequence_num integer,
    comments varchar(1024)
);

create table change_details_doc_act (
    change_details_doc_act_key integer primary key default nextval('change_details_doc_act_seq'),
    batch_edit_key integer,
    parent_alt_key varchar(255),
    doc_id varchar(255),
    action_type integer,
    action_datetime timestamp,
    other_doc_id varchar(255),
    export_connector varchar(255),
    export_doc_id varchar(255),
    is_interactive smallint,
    reject_note varchar(1024),
    sequence_num integer,
    comments varchar(1024)
);

create table change_details_page_act (
    change_details_page_act_key integer primary key default nextval('change_details_page_act_seq'),
    batch_edit_key integer,
    parent_alt_key varchar(255),
    page_id varchar(255),
    other_page_id varchar(255),
    doc_id varchar(255),
    action_type integer,
    action_datetime timestamp,
    is_interactive smallint,
    reject_note varchar(1024),
    sequence_num integer,
    comments varchar(1024)
);

create table change_details_field_act (
    change_details_field_act_key integer primary key default nextval('change_details_field_act_seq'),
    batch_edit_key integer,
    parent_alt_key varchar(255),
    doc_id varchar(255),
    action_type integer,
    action_datetime timestamp,
    field_name varchar(255),
    field_column_name varchar(255),
    row_id integer,
    is_interactive smallint,
    sequence_num integer,
    comments varchar(1024)
);

create table change_details_general_act (
    change_details_general_act_key integer primary key default nextval('change_details_general_act_seq'),
    batch_edit_key integer,
    parent_alt_key varchar(255),
    action_type integer,
    is_interactive smallint,
    action_datetime timestamp,
    sequence_num integer,
    comments varchar(1024)
);

create table admin_action (
    admin_action_key integer primary key default nextval('admin_action_seq'),
    admin_action_id varchar(255),
    etl_job_key integer,
    action_id integer,
    action_type_id integer,
    action_mod_name varchar(255),
    action_mod_id varchar(255),
    action_user varchar(255),
    action_user_fullname varchar(255),
    action_station_id varchar(255),
    action_machine_name varchar(255),
    action_product_id integer,
    action_site_id integer,
    action_site_name varchar(255),
    action_datetime timestamp,
    context_id integer,
    sequence_num integer,
    p1_type integer,
    p1_value varchar(1024),
    p1_version varchar(255),
    p2_type integer,
    p2_value varchar(1024),
    p2_version varchar(255),
    p3_type integer,
    p3_value varchar(1024),
    p3_version varchar(255),
    p4_type integer,
    p4_value varchar(1024),
    p4_version varchar(255),
    p5_type integer,
    p5_value varchar(1024),
    p5_version varchar(255),
    action_user_type integer,
    etl_job_status integer default 0
);

create table workstation (
    workstation_key integer primary key default nextval('workstation_seq'),
    machine_name varchar(255),
    site_name varchar(255),
    call_date timestamp,
    call_info varchar(1024)
);

create table existing_id_values (
    existing_record_id varchar(255)
);

create table wsa_confirm_retry (
    correl_id varchar(255),
    confirm_action integer,
    retry_number integer,
    url varchar(1024)
);

create table etl_agent (
    etl_agent varchar(255),
    in_use smallint,
    ts integer
);

create table dorvolin_db_version (
    version varchar(255),
    install_datetime timestamp
);

insert into etl_agent (etl_agent, in_use, ts) values ('Not set', 0, 1);
insert into dorvolin_db_version (version, install_datetime) values ('1.0', current_timestamp);

-- Work tables: the columns of their table, plus is_dupl, which marks a row already staged.
create table tmp_kc_batch_action as select * from kc_batch_action with no data;
create table tmp_batch_field as select * from batch_field with no data;
create table tmp_folder as select * from folder with no data;
create table tmp_status_kc_doc as select * from status_kc_doc with no data;
create table tmp_status_kc_doc_field as select * from status_kc_doc_field with no data;
create table tmp_status_kc_doc_page as select * from status_kc_doc_page with no data;
create table tmp_batch_edit as select * from batch_edit with no data;
create table tmp_change_details_batch_act as select * from change_details_batch_act with no data;
create table tmp_change_details_folder_act as select * from change_details_folder_act with no data;
create table tmp_change_details_doc_act as select * from change_details_doc_act with no data;
create table tmp_change_details_page_act as select * from change_details_page_act with no data;
create table tmp_change_details_field_act as select * from change_details_field_act with no data;
create table tmp_change_details_general_act as select * from change_details_general_act with no data;
create table tmp_admin_action as select * from admin_action with no data;
create table tmp_workstation as select * from workstation with no data;
alter table tmp_kc_batch_action add column is_dupl smallint default 0;
alter table tmp_batch_field add column is_dupl smallint default 0;
alter table tmp_folder add column is_dupl smallint default 0;
alter table tmp_status_kc_doc add column is_dupl smallint default 0;
alter table tmp_status_kc_doc_field add column is_dupl smallint default 0;
alter table tmp_status_kc_doc_page add column is_dupl smallint default 0;
alter table tmp_batch_edit add column is_dupl smallint default 0;
alter table tmp_change_details_batch_act add column is_dupl smallint default 0;
alter table tmp_change_details_folder_act add column is_dupl smallint default 0;
alter table tmp_change_details_doc_act add column is_dupl smallint default 0;
alter table tmp_change_details_page_act add column is_dupl smallint default 0;
alter table tmp_change_details_field_act add column is_dupl smallint default 0;
alter table tmp_change_details_general_act add column is_dupl smallint default 0;
alter table tmp_admin_action add column is_dupl smallint default 0;

-- Empties a table; the agent calls it for its work tables and existing_id_values.
create procedure sp_truncate_tbl(p_tname varchar)
language plpgsql as $$
begin
    execute format('delete from %I', p_tname);
end $$;

-- The indexes the extraction reads by; the agent may drop them before a bulk load.
create procedure sp_create_idx()
language plpgsql as $$
begin
    create index if not exists kc_batch_action_status_idx on kc_batch_action (etl_job_status);
    create index if not exists status_kc_doc_action_idx on status_kc_doc (kc_batch_action_key);
    create index if not exists status_kc_doc_field_doc_idx on status_kc_doc_field (status_kc_doc_key);
    create index if not exists status_kc_doc_page_doc_idx on status_kc_doc_page (status_kc_doc_key);
    create index if not exists batch_edit_status_idx on batch_edit (etl_job_status);
    create index if not exists admin_action_status_idx on admin_action (etl_job_status);
end $$;

create procedure sp_drop_idx()
language plpgsql as $$
begin
    drop index if exists kc_batch_action_status_idx, status_kc_doc_action_idx, status_kc_doc_field_doc_idx,
        status_kc_doc_page_doc_idx, batch_edit_status_idx, admin_action_status_idx;
end $$;

call sp_create_idx();

-- Each sp_del_* deletes at most p_batchsize rows of a message the warehouse has taken
-- (etl_job_status 2, or 3 for a duplicate) and older than p_older_than, and reports how many.
-- The agent calls them children first.
create procedure sp_del_kc_doc_field(p_batchsize integer, p_older_than timestamp, inout p_rowsaffected integer)
language plpgsql as $$
begin
    delete from status_kc_doc_field where status_kc_doc_field_key in (
        select f.status_kc_doc_field_key from status_kc_doc_field f
        join status_kc_doc d on d.status_kc_doc_key = f.status_kc_doc_key
        join kc_batch_action a on a.kc_batch_action_key = d.kc_batch_action_key
        where a.etl_job_status >= 2 and a.session_end_datetime < p_older_than limit p_batchsize);
    get diagnostics p_rowsaffected = row_count;
end $$;

create procedure sp_del_kc_doc_page(p_batchsize integer, p_older_than timestamp, inout p_rowsaffected integer)
language plpgsql as $$
begin
    delete from status_kc_doc_page where status_kc_doc_page_key in (
        select p.status_kc_doc_page_key from status_kc_doc_page p
        join status_kc_doc d on d.status_kc_doc_key = p.status_kc_doc_key
        join kc_batch_action a on a.kc_batch_action_key = d.kc_batch_action_key
        where a.etl_job_status >= 2 and a.session_end_datetime < p_older_than limit p_batchsize);
    get diagnostics p_rowsaffected = row_count;
end $$;

create procedure sp_del_kc_doc(p_batchsize integer, p_older_than timestamp, inout p_rowsaffected integer)
language plpgsql as $$
begin
    delete from status_kc_doc where status_kc_doc_key in (
        select d.status_kc_doc_key from status_kc_doc d
        join kc_batch_action a on a.kc_batch_action_key = d.kc_batch_action_key
        where a.etl_job_status >= 2 and a.session_end_datetime < p_older_than limit p_batchsize);
    get diagnostics p_rowsaffected = row_count;
end $$;

create procedure sp_del_batch_field(p_batchsize integer, p_older_than timestamp, inout p_rowsaffected integer)
language plpgsql as $$
begin
    delete from batch_field where batch_field_key in (
        select f.batch_field_key from batch_field f
        join kc_batch_action a on a.kc_batch_action_key = f.kc_batch_action_key
        where a.etl_job_status >= 2 and a.session_end_datetime < p_older_than limit p_batchsize);
    get diagnostics p_rowsaffected = row_count;
end $$;

-- Takes the action's folders with it: no procedure of their own is called.
create procedure sp_del_kc_batch_action(p_batchsize integer, p_older_than timestamp, inout p_rowsaffected integer)
language plpgsql as $$
begin
    with keys as (select kc_batch_action_key from kc_batch_action
                  where etl_job_status >= 2 and session_end_datetime < p_older_than limit p_batchsize),
         folders as (delete from folder where kc_batch_action_key in (select kc_batch_action_key from keys))
    delete from kc_batch_action where kc_batch_action_key in (select kc_batch_action_key from keys);
    get diagnostics p_rowsaffected = row_count;
end $$;

create procedure sp_del_ch_det_batch_act(p_batchsize integer, p_older_than timestamp, inout p_rowsaffected integer)
language plpgsql as $$
begin
    delete from change_details_batch_act where change_details_batch_act_key in (
        select c.change_details_batch_act_key from change_details_batch_act c
        join batch_edit e on e.batch_edit_key = c.batch_edit_key
        where e.etl_job_status >= 2 and e.action_datetime < p_older_than limit p_batchsize);
    get diagnostics p_rowsaffected = row_count;
end $$;

create procedure sp_del_ch_det_doc_act(p_batchsize integer, p_older_than timestamp, inout p_rowsaffected integer)
language plpgsql as $$
begin
    delete from change_details_doc_act where change_details_doc_act_key in (
        select c.change_details_doc_act_key from change_details_doc_act c
        join batch_edit e on e.batch_edit_key = c.batch_edit_key
        where e.etl_job_status >= 2 and e.action_datetime < p_older_than limit p_batchsize);
    get diagnostics p_rowsaffected = row_count;
end $$;

create procedure sp_del_ch_det_page_act(p_batchsize integer, p_older_than timestamp, inout p_rowsaffected integer)
language plpgsql as $$
begin
    delete from change_details_page_act where change_details_page_act_key in (
        select c.change_details_page_act_key from change_details_page_act c
        join batch_edit e on e.batch_edit_key = c.batch_edit_key
        where e.etl_job_status >= 2 and e.action_datetime < p_older_than limit p_batchsize);
    get diagnostics p_rowsaffected = row_count;
end $$;

create procedure sp_del_ch_det_fold_act(p_batchsize integer, p_older_than timestamp, inout p_rowsaffected integer)
language plpgsql as $$
begin
    delete from change_details_folder_act where change_details_folder_act_key in (
        select c.change_details_folder_act_key from change_details_folder_act c
        join batch_edit e on e.batch_edit_key = c.batch_edit_key
        where e.etl_job_status >= 2 and e.action_datetime < p_older_than limit p_batchsize);
    get diagnostics p_rowsaffected = row_count;
end $$;

create procedure sp_del_ch_det_gen_act(p_batchsize integer, p_older_than timestamp, inout p_rowsaffected integer)
language plpgsql as $$
begin
    delete from change_details_general_act where change_details_general_act_key in (
        select c.change_details_general_act_key from change_details_general_act c
        join batch_edit e on e.batch_edit_key = c.batch_edit_key
        where e.etl_job_status >= 2 and e.action_datetime < p_older_than limit p_batchsize);
    get diagnostics p_rowsaffected = row_count;
end $$;

create procedure sp_del_ch_det_field_act(p_batchsize integer, p_older_than timestamp, inout p_rowsaffected integer)
language plpgsql as $$
begin
    delete from change_details_field_act where change_details_field_act_key in (
        select c.change_details_field_act_key from change_details_field_act c
        join batch_edit e on e.batch_edit_key = c.batch_edit_key
        where e.etl_job_status >= 2 and e.action_datetime < p_older_than limit p_batchsize);
    get diagnostics p_rowsaffected = row_count;
end $$;

create procedure sp_del_batch_edit(p_batchsize integer, p_older_than timestamp, inout p_rowsaffected integer)
language plpgsql as $$
begin
    delete from batch_edit where batch_edit_key in (
        select batch_edit_key from batch_edit where etl_job_status >= 2 and action_datetime < p_older_than limit p_batchsize);
    get diagnostics p_rowsaffected = row_count;
end $$;

create procedure sp_del_admin_action(p_batchsize integer, p_older_than timestamp, inout p_rowsaffected integer)
language plpgsql as $$
begin
    delete from admin_action where admin_action_key in (
        select admin_action_key from admin_action where etl_job_status >= 2 and action_datetime < p_older_than limit p_batchsize);
    get diagnostics p_rowsaffected = row_count;
end $$;
