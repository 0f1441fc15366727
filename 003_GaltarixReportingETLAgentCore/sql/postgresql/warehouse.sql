-- Warehouse database of the ETL agent, for PostgreSQL (the agent reaches it through its Oracle
-- provider and the Oracle.DataAccess stand-in). setup.sh loads it into schema warehouse of etl_warehouse.
-- Columns follow the dimension and fact classes' table schemas: flags smallint, strings varchar(n).
-- Each surrogate key comes from <table>_seq, named by the agent's inserts or filled in where an
-- insert leaves the key out. Every dimension has a -1 row for an unknown or unset value.

create sequence etl_job_seq;
create sequence etl_job_details_seq;
create sequence admin_context_dim_seq;
create sequence admin_param_dim_seq;
create sequence admin_text_dim_seq;
create sequence admin_type_dim_seq;
create sequence admin_value_dim_seq;
create sequence batch_class_dim_seq;
create sequence batch_dim_seq;
create sequence class_accur_dim_seq;
create sequence doc_class_dim_seq;
create sequence doc_dim_seq;
create sequence field_column_dim_seq;
create sequence field_dim_seq;
create sequence field_recog_status_dim_seq;
create sequence folder_dim_seq;
create sequence form_type_dim_seq;
create sequence group_value_dim_seq;
create sequence machine_dim_seq;
create sequence mod_dim_seq;
create sequence object_action_dim_seq;
create sequence page_dim_seq;
create sequence reject_note_dim_seq;
create sequence station_dim_seq;
create sequence ta_categories_dim_seq;
create sequence ta_classif_group_dim_seq;
create sequence tsf_class_dim_seq;
create sequence user_dim_seq;
create sequence admin_audit_fact_seq;
create sequence batch_accum_fact_seq;
create sequence batch_edit_fact_seq;
create sequence batch_field_fact_seq;
create sequence batch_sess_snapshot_fact_seq;
create sequence doc_accum_fact_seq;
create sequence doc_export_fact_seq;
create sequence doc_sess_snapshot_fact_seq;
create sequence field_accum_fact_seq;
create sequence field_aggregate_fact_seq;
create sequence object_audit_fact_seq;

create table etl_job (
    etl_job_key integer primary key default nextval('etl_job_seq'),
    etl_status integer,
    etl_start_time timestamp,
    etl_end_time timestamp,
    etl_server_name varchar(255)
);

create table etl_job_details (
    etl_job_details_key integer primary key default nextval('etl_job_details_seq'),
    etl_job_key integer,
    etl_task_name varchar(255),
    task_status integer default 0,
    task_start_time timestamp,
    task_end_time timestamp
);

create table etl_failover (
    etl_failover_key integer primary key,
    etl_agent_id varchar(255),
    dt_last_activity timestamp,
    is_locked smallint
);

create table etl_agent (
    etl_agent varchar(255),
    in_use smallint,
    ts integer
);

create table existing_id_values (
    existing_record_id varchar(255)
);

create table dorvolin_db_version (
    version varchar(255),
    install_datetime timestamp
);

insert into etl_failover (etl_failover_key, etl_agent_id, dt_last_activity, is_locked) values (1, 'Not set', current_timestamp, 0);
insert into etl_agent (etl_agent, in_use, ts) values ('Not set', 0, 1);
insert into dorvolin_db_version (version, install_datetime) values ('1.0', current_timestamp);

create table admin_context_dim (
    admin_context_key integer primary key default nextval('admin_context_dim_seq'),
    context_text varchar(1024)
);

create table admin_param_dim (
    admin_param_key integer primary key default nextval('admin_param_dim_seq'),
    param_text varchar(1024)
);

create table admin_text_dim (
    admin_text_key integer primary key default nextval('admin_text_dim_seq'),
    action_text varchar(1024)
);

create table admin_type_dim (
    admin_type_key integer primary key default nextval('admin_type_dim_seq'),
    type_text varchar(1024),
    param_num integer
);

create table admin_value_dim (
    admin_value_key integer primary key default nextval('admin_value_dim_seq'),
    admin_value varchar(1024),
    etl_job_key integer
);

create table batch_class_dim (
    batch_class_key integer primary key default nextval('batch_class_dim_seq'),
    batch_class varchar(255),
    batch_class_descr varchar(1024),
    dt_last_change timestamp,
    etl_job_key integer,
    product_key integer
);

create table batch_dim (
    batch_key integer primary key default nextval('batch_dim_seq'),
    batch_name varchar(255),
    batch_id varchar(255),
    create_date_key integer,
    create_time_key integer,
    export_date_key integer,
    export_time_key integer,
    delete_date_key integer,
    delete_time_key integer,
    last_proc_date_key integer,
    last_proc_time_key integer,
    create_station_key integer,
    create_user_key integer,
    last_proc_station_key integer,
    last_proc_user_key integer,
    last_proc_mod_key integer,
    dt_last_proc_datetime timestamp,
    next_mod_key integer,
    batch_state integer,
    batch_class_key integer,
    batch_priority integer,
    batch_descr varchar(1024),
    is_exported smallint,
    is_deleted smallint,
    etl_job_key integer,
    product_key integer
);

create table class_accur_dim (
    class_accur_key integer primary key default nextval('class_accur_dim_seq'),
    is_conf smallint,
    is_corr smallint,
    is_reviewed smallint,
    etl_job_key integer
);

create table date_dim (
    date_key integer primary key,
    full_date timestamp,
    calendar_year integer,
    month_number_of_year integer,
    ym varchar(255),
    day_number_of_month integer,
    etl_job_key integer
);

create table doc_class_dim (
    doc_class_key integer primary key default nextval('doc_class_dim_seq'),
    doc_class varchar(255),
    etl_job_key integer,
    product_key integer
);

create table doc_dim (
    doc_key integer primary key default nextval('doc_dim_seq'),
    doc_id varchar(255),
    initial_doc_class_key integer,
    doc_class_key integer,
    initial_tsf_class_key integer,
    tsf_class_key integer,
    form_type_key integer,
    is_exported smallint,
    is_aggr smallint,
    group_value_key integer,
    create_date_key integer,
    create_time_key integer,
    dt_create_datetime timestamp,
    export_date_key integer,
    export_time_key integer,
    last_proc_date_key integer,
    last_proc_time_key integer,
    dt_last_proc_datetime timestamp,
    last_proc_station_key integer,
    last_proc_user_key integer,
    classified_date_key integer,
    classified_time_key integer,
    dt_last_class_datetime timestamp,
    reviewed_date_key integer,
    reviewed_time_key integer,
    dt_last_review_datetime timestamp,
    review_user_key integer,
    etl_job_key integer,
    original_doc_id varchar(255),
    product_key integer
);

create table field_column_dim (
    field_column_key integer primary key default nextval('field_column_dim_seq'),
    field_column_name varchar(255),
    etl_job_key integer
);

create table field_dim (
    field_key integer primary key default nextval('field_dim_seq'),
    field_name varchar(255),
    etl_job_key integer
);

create table field_recog_status_dim (
    field_recog_status_key integer primary key default nextval('field_recog_status_dim_seq'),
    field_recog_status_name varchar(255),
    valid_corr_num integer,
    valid_incorr_num integer,
    invalid_corr_num integer,
    invalid_incorr_num integer,
    etl_job_key integer
);

create table folder_dim (
    folder_key integer primary key default nextval('folder_dim_seq'),
    folder_name varchar(255),
    folder_id varchar(255),
    etl_job_key integer
);

create table form_type_dim (
    form_type_key integer primary key default nextval('form_type_dim_seq'),
    form_type varchar(255),
    etl_job_key integer,
    product_key integer
);

create table group_value_dim (
    group_value_key integer primary key default nextval('group_value_dim_seq'),
    group_value varchar(255),
    etl_job_key integer
);

create table machine_dim (
    machine_key integer primary key default nextval('machine_dim_seq'),
    machine_name varchar(255),
    etl_job_key integer
);

create table mod_dim (
    mod_key integer primary key default nextval('mod_dim_seq'),
    mod_type integer,
    mod_name varchar(255),
    mod_id varchar(255),
    mod_id_type varchar(255),
    dt_last_change timestamp,
    etl_job_key integer,
    product_key integer
);

create table object_action_dim (
    object_action_key integer primary key default nextval('object_action_dim_seq'),
    object_action_name varchar(255),
    object_action_descr varchar(1024),
    etl_job_key integer
);

create table page_dim (
    page_key integer primary key default nextval('page_dim_seq'),
    page_id varchar(255),
    doc_key integer,
    batch_key integer,
    dt_last_proc_datetime timestamp,
    last_proc_date_key integer,
    last_proc_time_key integer,
    dt_create_datetime timestamp,
    create_date_key integer,
    create_time_key integer,
    initial_tsf_class_key integer,
    tsf_class_key integer,
    classified_date_key integer,
    classified_time_key integer,
    dt_last_class_datetime timestamp,
    reviewed_date_key integer,
    reviewed_time_key integer,
    review_user_key integer,
    dt_last_review_datetime timestamp,
    is_exported smallint,
    etl_job_key integer,
    original_page_id varchar(255),
    product_key integer
);

create table product_dim (
    product_key integer primary key,
    product_text varchar(255),
    product_descr varchar(1024)
);

create table reject_note_dim (
    reject_note_key integer primary key default nextval('reject_note_dim_seq'),
    reject_note varchar(1024),
    etl_job_key integer
);

create table station_dim (
    station_key integer primary key default nextval('station_dim_seq'),
    station_name varchar(255),
    site_id integer,
    station_name_site_id varchar(255),
    site_name varchar(255),
    dt_last_change timestamp,
    etl_job_key integer
);

create table ta_categories_dim (
    category_key integer primary key default nextval('ta_categories_dim_seq'),
    category_id varchar(255),
    category_name varchar(255),
    dt_last_change timestamp,
    etl_job_key integer
);

create table ta_classif_group_dim (
    classification_group_key integer primary key default nextval('ta_classif_group_dim_seq'),
    classification_group_name varchar(255),
    classification_group_id varchar(255),
    classification_group_version varchar(255),
    classification_group_id_vers varchar(255),
    classif_group_cat_key integer,
    dt_last_change timestamp,
    etl_job_key integer
);

create table time_dim (
    time_key integer primary key,
    hour_of_day integer,
    min_of_hour integer,
    second_of_min integer,
    hh_mm_ss varchar(255),
    full_time timestamp,
    etl_job_key integer
);

create table tsf_class_dim (
    tsf_class_key integer primary key default nextval('tsf_class_dim_seq'),
    tsf_class varchar(255),
    etl_job_key integer,
    product_key integer,
    dt_last_change timestamp,
    ta_document_type_id varchar(255),
    ta_document_group_name varchar(255),
    ta_document_group_version varchar(255),
    ta_document_group_cat_key integer,
    ta_document_group_id varchar(255),
    class_group_version varchar(255)
);

create table user_dim (
    user_key integer primary key default nextval('user_dim_seq'),
    user_logon_name varchar(255),
    user_fullname varchar(255),
    dt_last_change timestamp,
    etl_job_key integer,
    user_type integer,
    logon_name_type varchar(255)
);

create table admin_audit_fact (
    admin_audit_key integer primary key default nextval('admin_audit_fact_seq'),
    admin_audit_id varchar(255),
    action_id integer,
    action_type_id integer,
    date_key integer,
    time_key integer,
    station_key integer,
    user_key integer,
    program_key integer,
    machine_key integer,
    context_id integer,
    sequence_num integer,
    param1_type integer,
    param1_value_key integer,
    param1_version_key integer,
    param2_type integer,
    param2_value_key integer,
    param2_version_key integer,
    param3_type integer,
    param3_value_key integer,
    param3_version_key integer,
    param4_type integer,
    param4_value_key integer,
    param4_version_key integer,
    param5_type integer,
    param5_value_key integer,
    param5_version_key integer,
    etl_job_key integer,
    product_key integer
);

create table batch_accum_fact (
    batch_accum_key integer primary key default nextval('batch_accum_fact_seq'),
    batch_key integer,
    docs_num integer,
    pages_num integer,
    end_to_end_sec_num integer,
    processing_sec_num integer,
    docs_created_num integer,
    docs_deleted_num integer,
    docs_compl_num integer,
    pages_scanned_num integer,
    pages_replaced_num integer,
    pages_deleted_num integer,
    form_types_changed_num integer,
    key_strok_num integer,
    conf_classes_changed_num integer,
    sugg_classes_accepted_num integer,
    sugg_classes_changed_num integer,
    corr_split_points_num integer,
    wrong_split_points_num integer,
    missed_split_points_num integer,
    folders_split_num integer,
    folders_merged_num integer,
    folders_created_num integer,
    folders_deleted_num integer,
    docs_unclassified_num integer,
    batch_rule_failure_num integer,
    batch_rule_problem_num integer,
    doc_rule_failure_num integer,
    doc_rule_problem_num integer,
    folder_rule_failure_num integer,
    folder_rule_problem_num integer,
    etl_job_key integer
);

create table batch_edit_fact (
    batch_edit_key integer primary key default nextval('batch_edit_fact_seq'),
    batch_edit_id varchar(255),
    date_key integer
);

create table batch_field_fact (
    batch_field_key integer primary key default nextval('batch_field_fact_seq'),
    batch_key integer,
    field_key integer,
    field_value varchar(1024),
    etl_job_key integer
);

create table batch_sess_snapshot_fact (
    batch_sess_snapshot_key integer primary key default nextval('batch_sess_snapshot_fact_seq'),
    batch_sess_id varchar(255),
    mod_key integer,
    station_key integer,
    user_key integer,
    batch_key integer,
    start_date_key integer,
    start_time_key integer,
    end_date_key integer,
    end_time_key integer,
    dt_end_datetime timestamp,
    session_type integer,
    is_attended_sess smallint,
    batch_state integer,
    sess_duration_sec integer,
    docs_created_num integer,
    docs_deleted_num integer,
    docs_compl_num integer,
    pages_scanned_num integer,
    pages_replaced_num integer,
    pages_deleted_num integer,
    form_types_changed_num integer,
    key_strok_num integer,
    conf_classes_changed_num integer,
    sugg_classes_accepted_num integer,
    sugg_classes_changed_num integer,
    corr_split_points_num integer,
    wrong_split_points_num integer,
    missed_split_points_num integer,
    folders_split_num integer,
    folders_merged_num integer,
    folders_created_num integer,
    folders_deleted_num integer,
    docs_unclassified_num integer,
    batch_rule_failure_num integer,
    batch_rule_problem_num integer,
    doc_rule_failure_num integer,
    doc_rule_problem_num integer,
    folder_rule_failure_num integer,
    folder_rule_problem_num integer,
    docs_num integer,
    pages_num integer,
    ms_in_class_sep integer,
    etl_job_key integer,
    pages_added_num integer,
    docs_added_num integer,
    ta_job_id bytea,
    ta_node_id smallint,
    ta_embedded_process_count smallint,
    ta_classification_group_key smallint
);

create table doc_accum_fact (
    doc_accum_key integer primary key default nextval('doc_accum_fact_seq'),
    batch_key integer,
    doc_key integer,
    ms_in_ocr integer,
    ms_in_extr integer,
    ms_in_class integer,
    key_strok_num integer,
    page_num integer,
    field_num integer,
    is_confly_classified smallint,
    class_confidence_perc integer,
    etl_job_key integer
);

create table doc_export_fact (
    doc_export_key integer primary key default nextval('doc_export_fact_seq'),
    doc_key integer,
    export_mod_key integer,
    export_date_key integer,
    export_time_key integer,
    export_station_key integer,
    export_doc_id integer,
    etl_job_key integer
);

create table doc_sess_snapshot_fact (
    doc_sess_snapshot_key integer primary key default nextval('doc_sess_snapshot_fact_seq'),
    batch_sess_snapshot_key integer,
    mod_key integer,
    station_key integer,
    user_key integer,
    batch_key integer,
    doc_key integer,
    end_date_key integer,
    end_time_key integer,
    dt_end_datetime timestamp,
    session_type integer,
    key_strok_num integer,
    ms_in_ocr integer,
    ms_in_extr integer,
    ms_in_class integer,
    doc_sess_duration_ms integer,
    is_confly_classified smallint,
    class_confidence_perc integer,
    page_num integer,
    field_num integer,
    etl_job_key integer
);

create table field_accum_fact (
    field_accum_key integer primary key default nextval('field_accum_fact_seq'),
    batch_key integer,
    doc_key integer,
    field_key integer,
    group_value_key integer,
    dt_last_recog timestamp,
    dt_last_valid timestamp,
    dt_last_correc timestamp,
    dt_last_review timestamp,
    dt_last_class timestamp,
    dt_last_sess timestamp,
    field_tbl_index integer,
    field_recog_status_key integer,
    key_strok_num integer,
    conf_corr_chars_num integer,
    conf_incorr_chars_num integer,
    unconf_corr_chars_num integer,
    unconf_incorr_chars_num integer,
    field_value varchar(1024),
    original_value varchar(1024),
    field_confidence_perc integer,
    chars_recognized_num integer,
    conf_chars_num integer,
    chars_validated_num integer,
    etl_job_key integer,
    field_column_key integer,
    is_deleted smallint
);

create table field_aggregate_fact (
    field_aggregate_key integer primary key default nextval('field_aggregate_fact_seq'),
    field_key integer,
    batch_key integer,
    group_value_key integer,
    total_docs_num integer,
    total_pages_num integer,
    total_fields_num integer,
    valid_corr_field_num integer,
    valid_incorr_field_num integer,
    invalid_corr_field_num integer,
    invalid_incorr_field_num integer,
    total_chars_num integer,
    conf_corr_chars_num integer,
    conf_incorr_chars_num integer,
    unconf_corr_chars_num integer,
    unconf_incorr_chars_num integer,
    etl_job_key integer,
    field_column_key integer
);

create table object_audit_fact (
    object_audit_key integer primary key default nextval('object_audit_fact_seq'),
    batch_key integer,
    folder_key integer,
    doc_key integer,
    page_key integer,
    date_key integer,
    time_key integer,
    user_key integer,
    mod_key integer,
    station_key integer,
    machine_key integer,
    object_action_key integer,
    reject_note_key integer,
    export_mod_key integer,
    is_interactive smallint,
    sequence_num integer,
    comments varchar(1024),
    etl_job_key integer
);

-- The -1 rows.
insert into admin_context_dim (admin_context_key, context_text) values (-1, 'Not set');
insert into admin_param_dim (admin_param_key, param_text) values (-1, 'Not set');
insert into admin_text_dim (admin_text_key, action_text) values (-1, 'Not set');
insert into admin_type_dim (admin_type_key, type_text) values (-1, 'Not set');
insert into admin_value_dim (admin_value_key, admin_value) values (-1, 'Not set');
insert into batch_class_dim (batch_class_key, batch_class, batch_class_descr) values (-1, 'Not set', 'Not set');
insert into batch_dim (batch_key, batch_name, batch_id, batch_descr) values (-1, 'Not set', 'Not set', 'Not set');
insert into class_accur_dim (class_accur_key) values (-1);
insert into date_dim (date_key, ym) values (-1, 'Not set');
insert into doc_class_dim (doc_class_key, doc_class) values (-1, 'Not set');
insert into doc_dim (doc_key, doc_id, original_doc_id) values (-1, 'Not set', 'Not set');
insert into field_column_dim (field_column_key, field_column_name) values (-1, 'Not set');
insert into field_dim (field_key, field_name) values (-1, 'Not set');
insert into field_recog_status_dim (field_recog_status_key, field_recog_status_name) values (-1, 'Not set');
insert into folder_dim (folder_key, folder_name, folder_id) values (-1, 'Not set', 'Not set');
insert into form_type_dim (form_type_key, form_type) values (-1, 'Not set');
insert into group_value_dim (group_value_key, group_value) values (-1, 'Not set');
insert into machine_dim (machine_key, machine_name) values (-1, 'Not set');
insert into mod_dim (mod_key, mod_name, mod_id, mod_id_type) values (-1, 'Not set', 'Not set', 'Not set');
insert into object_action_dim (object_action_key, object_action_name, object_action_descr) values (-1, 'Not set', 'Not set');
insert into page_dim (page_key, page_id, original_page_id) values (-1, 'Not set', 'Not set');
insert into product_dim (product_key, product_text, product_descr) values (-1, 'Not set', 'Not set');
insert into reject_note_dim (reject_note_key, reject_note) values (-1, 'Not set');
insert into station_dim (station_key, station_name, station_name_site_id, site_name) values (-1, 'Not set', 'Not set', 'Not set');
insert into ta_categories_dim (category_key, category_id, category_name) values (-1, 'Not set', 'Not set');
insert into ta_classif_group_dim (classification_group_key, classification_group_name, classification_group_id, classification_group_version, classification_group_id_vers) values (-1, 'Not set', 'Not set', 'Not set', 'Not set');
insert into time_dim (time_key, hh_mm_ss) values (-1, 'Not set');
insert into tsf_class_dim (tsf_class_key, tsf_class, ta_document_type_id, ta_document_group_name, ta_document_group_version, ta_document_group_id, class_group_version) values (-1, 'Not set', 'Not set', 'Not set', 'Not set', 'Not set', 'Not set');
insert into user_dim (user_key, user_logon_name, user_fullname, logon_name_type) values (-1, 'Not set', 'Not set', 'Not set');

-- Every day from 2000 to 2050, keyed yyyymmdd, and every second of the day, keyed hhmmss.
insert into date_dim (date_key, full_date, calendar_year, month_number_of_year, ym, day_number_of_month, etl_job_key)
select to_char(d, 'YYYYMMDD')::integer, d, extract(year from d), extract(month from d), to_char(d, 'YYYY-MM'), extract(day from d), -1
from generate_series(timestamp '2000-01-01', timestamp '2050-12-31', interval '1 day') d;

insert into time_dim (time_key, hour_of_day, min_of_hour, second_of_min, hh_mm_ss, full_time, etl_job_key)
select to_char(t, 'HH24MISS')::integer, extract(hour from t), extract(minute from t), extract(second from t), to_char(t, 'HH24:MI:SS'), t, -1
from generate_series(timestamp '1900-01-01 00:00:00', timestamp '1900-01-01 23:59:59', interval '1 second') t;

-- Work tables: the columns of their table, plus those the agent joins them by.
create table tmp_batch_dim as select * from batch_dim with no data;
create table tmp_batch_sess_snapshot_fact as select * from batch_sess_snapshot_fact with no data;
create table tmp_batch_object_audit_fact as select * from object_audit_fact with no data;
create table tmp_doc_dim as select * from doc_dim with no data;
create table tmp_doc_sess_snapshot_fact as select * from doc_sess_snapshot_fact with no data;
create table tmp_doc_object_audit_fact as select * from object_audit_fact with no data;
create table tmp_doc_export_fact as select * from doc_export_fact with no data;
create table tmp_page_dim as select * from page_dim with no data;
create table tmp_page_object_audit_fact as select * from object_audit_fact with no data;
create table tmp_folder_object_audit_fact as select * from object_audit_fact with no data;
create table tmp_gen_object_audit_fact as select * from object_audit_fact with no data;
create table tmp_field_dim as select * from field_dim with no data;
create table tmp_field_column_dim as select * from field_column_dim with no data;
create table tmp_field_accum_fact as select * from field_accum_fact with no data;
create table tmp_batch_field_fact as select * from batch_field_fact with no data;
create table tmp_batch_edit_fact as select * from batch_edit_fact with no data;
create table tmp_admin_audit_fact as select * from admin_audit_fact with no data;
create table tmp_doc_accum_fact as select * from doc_accum_fact with no data;
create table tmp_group_value_dim as select * from group_value_dim with no data;
alter table tmp_batch_sess_snapshot_fact add column batch_id varchar(255);
alter table tmp_batch_object_audit_fact add column batch_id varchar(255);
alter table tmp_doc_dim add column action_type integer, add column session_type integer;
alter table tmp_doc_sess_snapshot_fact add column doc_id varchar(255), add column batch_sess_id varchar(255), add column batch_id varchar(255);
alter table tmp_doc_object_audit_fact add column doc_id varchar(255), add column batch_id varchar(255);
alter table tmp_doc_export_fact add column doc_id varchar(255);
alter table tmp_page_dim add column doc_id varchar(255), add column batch_id varchar(255), add column action_type integer, add column session_type integer;
alter table tmp_page_object_audit_fact add column doc_id varchar(255), add column batch_id varchar(255), add column page_id varchar(255);
alter table tmp_folder_object_audit_fact add column batch_id varchar(255);
alter table tmp_field_accum_fact add column doc_id varchar(255), add column batch_id varchar(255), add column field_name varchar(255), add column field_column_name varchar(255), add column session_type integer;
alter table tmp_batch_field_fact add column batch_id varchar(255), add column dt_last_proc_datetime timestamp;

-- Empties a table; the agent calls it for its work tables and existing_id_values.
create procedure sp_truncate_tbl(p_tname varchar)
language plpgsql as $$
begin
    execute format('delete from %I', p_tname);
end $$;
